/*
 * Handles data events for forms of type "DORBEFEN_TestPrclGrp". Before add, update and delete, it
 * builds a test protocol group document from the form's current values and lets that document
 * check or adjust the form. A refusal or an exception cancels the event with a translated message.
 * Update is split across two events: the before handler stores the form and document in the shared
 * fields tempForm and tempUdo, and the after handler reuses them, so the after handler relies on
 * the before handler having run for the same update. After a load, the document is rebuilt from
 * the form and any non-view form is set to OK mode.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    [EnableEvent("DORBEFEN_TestPrclGrp")]
    partial class TestProtocolGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The form is frozen inside try and unfrozen in finally, so it is released even when
        /// creating or loading the document throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                ITestProtocolGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestPrclGrp);

                (udo as UIUDOBean).LoadFromForm(form, true);
                // A false result cancels the add through SetBubbleEvent(false, ...) and shows the
                // document's ErrorDescription inside the translated add-error message.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A new document is created on every update and overwrites the previous one held
                // in tempUdo. OnFormDataUpdateAfter then writes this same instance back into this
                // same form.
                tempForm = businessObjectInfo.CurrentForm;
                this.tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestPrclGrp);

                (this.tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                if (!(this.tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", this.tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                // Unfreeze is repeated in the catch block because this method has no finally
                // block.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // The update has already happened, so a failure here is only shown on the status
                // bar and logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProtocolGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestPrclGrp);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                // When CanDelete refuses, the delete is cancelled with a fixed message that has no
                // detail. Exceptions instead use the delete-error text with the exception message.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProtocolGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestPrclGrp);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);

                // Any mode other than view is reset to OK mode, so the record just loaded is shown
                // as unchanged.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load failures are reported on the status bar and logged rather than passed
                // through SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form type must match exactly, because == is an ordinal, case-sensitive string
            // comparison. Events from other forms never reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp";
        }
    }
}
