/*
 * Handles data events for the inspection level form: before add, before update, after update,
 * before delete and after load. Each handler creates a new inspection level document through
 * UdoFactoryClass and fills it from the form with LoadFromForm. It then either runs a check or
 * writes values back to the form. In the three before handlers, a failed check or an exception
 * cancels the event through SetBubbleEvent with a translated message, and exceptions are also
 * passed to ExceptionHandler. Update is split across two calls that share tempForm and tempUdo, so
 * OnFormDataUpdateBefore has to run before OnFormDataUpdateAfter.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectionLevel;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Native;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InspectionLvl")]
    partial class InspectionLevelDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public InspectionLevelDataEventHandler()
        {
        }

        /// <summary>
        /// Refuses the add when the document built from the form fails LoadToFormBeforeAdd, and
        /// puts the document's ErrorDescription into the translated message.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the document reads and writes
                    // its fields. The finally block unfreezes and releases the form on every path,
                    // including after SetBubbleEvent(false).
                    form.Freeze(true);
                    IInspectionLevel udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForce_InspectionLevel);
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                    }
                }
                catch (Exception exc)
                {
                    // An exception in the check also cancels the add, so an unchecked record is
                    // not saved.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message));
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// No work is done after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Unlike add and delete, this handler neither freezes nor (unless the update is refused)
        /// releases the form, and it keeps the form and document in tempForm and tempUdo so
        /// OnFormDataUpdateAfter can reuse them.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept in fields rather than locals because OnFormDataUpdateAfter reuses
                // the same form and document. They are released here only when the update is
                // refused or throws.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForce_InspectionLevel) as IInspectionLevel;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if(!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }
        /// <summary>
        /// Writes the document held in tempUdo back to tempForm once the update has gone through.
        /// The finally block releases tempForm, so this method uses up what OnFormDataUpdateBefore
        /// stored.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch(Exception exc)
            {
                tempForm.Freeze(false);
                // Errors here are shown on the status bar and logged, but SetBubbleEvent is not
                // called.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// Cancels the delete when the document's CanDelete returns false. In that case the message
        /// is fixed and carries no error text from the document.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IInspectionLevel udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForce_InspectionLevel);
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                }
                catch (Exception exc)
                {
                    // An exception during the check also blocks the delete, with the exception
                    // text in the message.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message));
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the document reads the form and then adjusts it through
        /// LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IInspectionLevel udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForce_InspectionLevel);
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // Changes made by LoadToFormAfterLoad would leave the form in update mode, so
                    // it is reset to OK mode to show no unsaved changes. View mode is left alone
                    // so a read-only form stays read-only.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception exc)
                {
                    // Load errors are only displayed and logged; SetBubbleEvent is not called, so
                    // the load still stands.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);

                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms with this FormTypeEx reach the handlers above. It is the
                // same id given in the EnableEvent attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectionLvl";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
