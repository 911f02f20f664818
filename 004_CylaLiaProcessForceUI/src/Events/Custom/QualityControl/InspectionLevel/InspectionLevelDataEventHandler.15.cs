/*
 * Checks and refreshes inspection level records on the SAP Business One form whose type is
 * DORBEFEN_InspectionLvl as they are added, updated, deleted or loaded. Each handler builds a
 * fresh inspection level document from the factory, fills it from the form, and then runs a check
 * or writes values back. A failed check cancels the SAP action through SetBubbleEvent with a
 * translated message. An update runs across two calls: the before handler stores the form and
 * document on the instance, and the after handler reads them, so these two calls must run in that
 * order.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectionLevel;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [EnableEvent("DORBEFEN_InspectionLvl")]
    internal partial class InspectionLevelDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form repainting while the document reads it; the finally
                    // block always unfreezes the form and releases its COM reference.
                    form.Freeze(true);

                    // The document starts empty and gets all of its data from LoadFromForm on the
                    // next line.
                    IInspectionLevel tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.InspectionLevel);
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);

                    // A false result cancels the add, and the message carries the document's own
                    // ErrorDescription. Any exception also cancels the add rather than letting it
                    // go through.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { tempUdo.ErrorDescription }));
                    }
                }
                catch (System.Exception ex)
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message }));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception ex)
            {
                // Only an exception raised while reading CurrentForm reaches this point, since the
                // inner catch handles the rest, and it is passed on to the caller unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept on the instance so OnFormDataUpdateAfter can
                // write back the same document checked here; the form is released in this
                // method only when the update is cancelled.
                tempForm = businessObjectInfo.CurrentForm;

                // This goes in the instance field, not a local, so that OnFormDataUpdateAfter can
                // write this same document back.
                tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.InspectionLevel) as IInspectionLevel;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription }));
                    // The form is released and set to null only when the update is cancelled;
                    // otherwise it stays set until the after handler releases it.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message }));
                // The check guards against an exception thrown before tempForm was assigned.
                if (tempForm != null)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                // An after event can no longer cancel the update, so errors here only go to the
                // status bar and the error log.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                // Setting the field to null means a later update cannot reuse a form that has
                // already been released.
                tempForm = null;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    IInspectionLevel udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.InspectionLevel);
                    (udo as UIUDOBean).LoadFromForm(form, true);

                    // Only the document's CanDelete result decides here; when it is false the
                    // delete is cancelled with a fixed message that has no details.
                    if (!udo.CanDelete())
                    {
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                }
                catch (System.Exception ex)
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message }));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    IInspectionLevel udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.InspectionLevel);
                    (udo as UIUDOBean).LoadFromForm(form, true);

                    (udo as UIUDOBean).LoadToFormAfterLoad(form);

                    // A form in view mode keeps that mode; any other mode becomes OK, so a freshly
                    // loaded record does not show as modified.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The match is exact, so for example a form whose FormTypeEx is DORBEFEN_InspectionLvl
            // gets true and every other form type gets false.
            var pSupported = businessObjectInfo.FormTypeEx == "DORBEFEN_InspectionLvl";

            return pSupported;
        }
    }
}
