/*
 * Handles SAP Business One data events for the test protocol group form. The add, delete and load
 * handlers each get a new test protocol group document from the factory, fill it from the form,
 * and then run one validation or refresh step on it. Failures in the before-handlers cancel the
 * action through SetBubbleEvent. Failures in the after-handlers show a status-bar message. Every
 * caught exception is also passed to ExceptionHandler. The update pair works differently: the
 * before-handler stores the form and document in instance members, and the after-handler reuses
 * them, so it depends on the before-handler having run first.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    [EnableEvent("DORBEFEN_TestPrclGrp")]
    internal partial class TestProtocolGroupDataEventHandler : ApplicationDataEvent
    {
        public TestProtocolGroupDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from repainting while it is read. The finally block
                // unfreezes it even when an exception is thrown.
                tempForm.Freeze(true);
                ITestProtocolGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CT_QC_TestProtocolGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // If the pre-add step returns false, the add is cancelled. The translated
                // add-error message then shows the document's own error description.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add. The exception's message is shown in the
                // translated add-error message.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are instance members, not locals, so that OnFormDataUpdateAfter can reuse
                // the same form and document.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CT_QC_TestProtocolGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // If the pre-update step returns false, the update is cancelled with the
                // document's error description.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Writes the document prepared in OnFormDataUpdateBefore back into the form after the
        /// update has gone through.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // The form is unfrozen again here because the unfreeze in the try block is skipped
                // when LoadToForm throws.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestProtocolGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CT_QC_TestProtocolGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // When the document reports that it cannot be deleted, the delete is cancelled
                // with a fixed translated message and no error description.
                if (!tempUdo.CanDelete())
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestProtocolGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CT_QC_TestProtocolGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                // After loading, a form not in view mode is set to OK mode, so the changes made by
                // LoadToFormAfterLoad are not left as pending edits. A form in view mode is left
                // as it is.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors are only shown on the status bar. Nothing is cancelled here because
                // the load has already finished.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to forms whose type matches the identifier given in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp";
        }
    }
}
