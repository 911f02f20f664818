/*
 * Validates and refreshes Acceptance Quality Limit documents when forms whose FormTypeEx equals
 * the attribute's id are added, updated, deleted or loaded. Each handler builds a new document
 * from the factory and fills it from the form with LoadFromForm before checking or writing back.
 * Before add, update and delete, a failed check or an exception cancels the action through
 * SetBubbleEvent(false, ...) with a translated message. Update is split across two calls that
 * share the tempUdo and tempForm fields, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter on the same instance.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.AcceptanceQualityLimit;
using CylaLia.ProcessForce.UI.Events.Custom.Base;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DocumentConfigurations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    /// <summary>
    /// HandleEvent compares FormTypeEx against this same literal, so the two must stay equal for
    /// the handler to receive events.
    /// </summary>
    [EnableEvent("DORBEFEN_AccQualLmt")]
    internal class AcceptanceQualityLimitDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var uiForm = businessObjectInfo.CurrentForm;
                try
                {
                    uiForm.Freeze(true);
                    // When LoadToFormBeforeAdd returns false, the add is cancelled and the
                    // document's ErrorDescription is inserted into the translated add-error
                    // message.
                    IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
                    (udo as UIUDOBean).LoadFromForm(uiForm, true);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(uiForm))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));

                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    // Unfreezing and releasing in finally happen whether validation passed, failed
                    // or threw.
                    uiForm.Freeze(false);
                    Memory.ReleaseComObject(uiForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

        }

        /// <summary>
        /// Set in OnFormDataUpdateBefore and read in OnFormDataUpdateAfter; a second update
        /// starting on this instance before the first finishes would overwrite them.
        /// </summary>
        IAcceptanceQualityLimit tempUdo;
        SAPbouiCOM.Form tempForm;
        /// <summary>
        /// On failure the form is released here; on success its release is left to
        /// OnFormDataUpdateAfter, which still needs tempForm.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    // Cancelling the update here means the after-update handler is not expected to
                    // run for it, so the form is released immediately.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }

            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(e.Message, true, e);

            }
        }
        /// <summary>
        /// Writes the document held since the before-update call back to the form. Errors here are
        /// only reported on the status bar, because the update has already happened and can no
        /// longer be cancelled.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Releasing in finally covers both the successful write-back and the error path.
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var uiForm = businessObjectInfo.CurrentForm;
                try
                {
                    uiForm.Freeze(true);
                    IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
                    (udo as UIUDOBean).LoadFromForm(uiForm, true);

                    // A document that reports it cannot be deleted blocks the deletion with a
                    // fixed message; an exception also blocks it, with the exception text.
                    if (!udo.CanDelete())
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));

                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    uiForm.Freeze(false);
                    Memory.ReleaseComObject(uiForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var uiForm = businessObjectInfo.CurrentForm;
                try
                {
                    uiForm.Freeze(true);
                    IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
                    (udo as UIUDOBean).LoadFromForm(uiForm, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(uiForm);
                    // After LoadToFormAfterLoad writes values into the form, any mode other than
                    // view is reset to OK, so those writes leave the form in OK mode.
                    if (uiForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        uiForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    // Load errors are shown on the status bar only; nothing cancels the load.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    uiForm.Freeze(false);
                    Memory.ReleaseComObject(uiForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx exactly matches the id are handled; every other form
            // type returns false.
            var result= businessObjectInfo.FormTypeEx == "DORBEFEN_AccQualLmt";
            return result;
        }
    }
}
