/*
 * Checks and prepares defect group records as their form is added, updated, deleted or loaded.
 * Each handler gets a defect group document from the factory, fills it from the current form, and
 * lets it check or rewrite the form. A failed check or an exception in a before-event cancels the
 * action through SetBubbleEvent with a translated message. Updates span two calls:
 * OnFormDataUpdateBefore stores the form and document that OnFormDataUpdateAfter reuses, so the
 * after-event depends on the before-event having run for the same update.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup;
using System;
using System.Ext;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    [EnableEvent("DORBEFEN_DefectGrp")]
    partial class DefectGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redrawing while the document reads and writes form items. The
                // finally block unfreezes the form and releases its COM reference whether the add
                // passes, is cancelled or throws.
                form.Freeze(true);
                IDefectGroup udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);
                udo.LoadFromForm(form, true);
                // A false result means the document rejected the add. Its ErrorDescription is
                // placed into the translated message and the add is cancelled.
                if (!udo.LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception ex0)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex0.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex0.Message, true, ex0);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields rather than locals because
                // OnFormDataUpdateAfter reuses them, so the form is released here only when the
                // update is cancelled.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup) as IDefectGroup;
                tempUdo.LoadFromForm(tempForm, true);

                // A false result cancels the update, and the document's ErrorDescription becomes
                // the message.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex0)
            {
                // The factory result is cast with as, so a result that is not an IDefectGroup
                // leaves tempUdo null. The next call then throws and lands here, where the update
                // is cancelled and logged.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex0.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex0.Message, true, ex0);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Uses the form and document stored by OnFormDataUpdateBefore to write the
                // document's values back onto the form after the update.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex0)
            {
                // Unlike the before-events, this catch does not call SetBubbleEvent. The error is
                // only shown on the status bar and logged.
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex0.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex0.Message, true, ex0);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IDefectGroup udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);
                udo.LoadFromForm(form, true);
                // A refusal from CanDelete cancels the delete with a fixed message that carries no
                // detail from the document.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex0)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex0.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex0.Message, true, ex0);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IDefectGroup udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);
                udo.LoadFromForm(form, true);
                udo.LoadToFormAfterLoad(form);
                // After the loaded values are written to the form, the mode is set to OK. A form
                // in view mode keeps its mode.
                if(form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex0)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex0.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex0.Message, true, ex0);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Compares against the same form type given to EnableEvent, so these handlers act only
            // on that form.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DefectGrp";
        }
    }
}
