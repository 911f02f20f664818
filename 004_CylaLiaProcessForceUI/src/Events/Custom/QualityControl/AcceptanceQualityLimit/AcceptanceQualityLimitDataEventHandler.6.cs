/*
 * Handles form data events for the acceptance quality limit form. Before add, update and delete,
 * it creates a fresh document from the factory, fills it from the form and lets it validate,
 * cancelling the event with a translated message when it fails. After load, it writes
 * document-derived values back to the form. The update pair shares state: the before handler
 * stores the form and the loaded document in tempForm and tempUdo, and the after handler writes
 * that same document back to the form and releases it, so it depends on the before handler having
 * run first.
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
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    /// <summary>
    /// HandleEvent compares the form type against this same string, so the two must stay identical.
    /// </summary>
    [EnableEvent("DORBEFEN_AccQualLmt")]
    internal class AcceptanceQualityLimitDataEventHandler : ApplicationDataEvent
    {
        public AcceptanceQualityLimitDataEventHandler()
        {
        }

        #region Event Handlers
        [LogAttributeApplicationType, LogAttributeApplicationTypeExclude]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var rf = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the document reads many form items; the finally
                // block unfreezes even when an exception is thrown.
                rf.Freeze(true);

                // A new, empty document is built for each event, so nothing from an earlier event
                // affects validation.
                IAcceptanceQualityLimit tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AcceptanceQualityLimit);
                (tempUdo as UIUDOBean).LoadFromForm(rf, true);

                // LoadToFormBeforeAdd returns false when the document rejects the data;
                // SetBubbleEvent(false, ...) then cancels the add and shows the document's
                // ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(rf))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, and the exception itself is registered along
                // with its message.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                rf.Freeze(false);
                // The form COM object taken from businessObjectInfo is released on every path,
                // success or failure.
                Memory.ReleaseComObject(rf);
            }
        }

        [LogAttributeApplicationType, LogAttributeApplicationTypeExclude]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [LogAttributeApplicationType, LogAttributeApplicationTypeExclude]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are stored in shared fields rather than locals because
                // OnFormDataUpdateAfter reuses both of them.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit) as IAcceptanceQualityLimit;

                ((tempUdo as UIUDOBean)).LoadFromForm(tempForm, true);

                // On rejection the update is cancelled, so the form is released here, as it is in
                // the catch block below.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", (tempUdo).ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        [LogAttributeApplicationType, LogAttributeApplicationTypeExclude]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the document loaded before the update back to the form; the form is unfrozen
            // on both the success and the error path and released in finally.
            try
            {
                ((tempUdo as UIUDOBean)).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);

                // At this point the update has already happened, so an error is only shown on the
                // status bar instead of cancelling through SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
            }
        }

        [LogAttributeApplicationType, LogAttributeApplicationTypeExclude]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var rf = businessObjectInfo.CurrentForm;
            try
            {
                rf.Freeze(true);

                IAcceptanceQualityLimit tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AcceptanceQualityLimit);
                (tempUdo as UIUDOBean).LoadFromForm(rf, true);

                // CanDelete decides from the loaded data whether deletion is allowed; false
                // cancels the delete with a fixed message that takes no arguments.
                if (!tempUdo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                rf.Freeze(false);
                Memory.ReleaseComObject(rf);
            }
        }

        [LogAttributeApplicationType, LogAttributeApplicationTypeExclude]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var rf = businessObjectInfo.CurrentForm;
            try
            {
                rf.Freeze(true);
                IAcceptanceQualityLimit tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AcceptanceQualityLimit);
                (tempUdo as UIUDOBean).LoadFromForm(rf, true);

                (tempUdo as UIUDOBean).LoadToFormAfterLoad(rf);
                // A form opened in view mode keeps that mode; any other form is set to OK mode
                // after LoadToFormAfterLoad has written its values.
                if (rf.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    rf.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors cannot cancel anything here, so they are only reported on the status
                // bar and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                rf.Freeze(false);
                Memory.ReleaseComObject(rf);
            }
        }


        [LogAttributeApplicationType, LogAttributeApplicationTypeExclude]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx equals this string reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_AccQualLmt";
        }

        #endregion
    }
}
