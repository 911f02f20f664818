/*
 * Handles the SAP Business One data events of the test protocol group form. Before add, update and
 * delete, and after load, each handler builds a fresh test protocol group document from the
 * factory, fills it from the form, and lets it check the data or write values back to the form. A
 * failure sets the bubble flag to false with a translated message and registers the exception.
 * Update is split across two events: the before handler stores the form and document in instance
 * fields, and the after handler reads those fields to reload the form, so update-after relies on
 * update-before having run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;
using CylaLia.ProcessForce.UI.Controls;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using System;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    [EnableEvent("DORBEFEN_TestPrclGrp")]
    partial class TestProtocolGroupDataEventHandler : ApplicationDataEvent
    {
        public TestProtocolGroupDataEventHandler() : base() { }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads and writes it;
                // the finally block unfreezes it even when an exception is thrown.
                tempForm.Freeze(true);
                ITestProtocolGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_QC_TestProtocolGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result from LoadToFormBeforeAdd means the document rejected the add, and
                // its ErrorDescription is put into the translated message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // The exception text goes into the same translated add error that a failed check
                // uses.
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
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

        /// <summary>
        /// Unlike the other handlers, this one assigns the instance fields rather than locals, so
        /// the document built here is the one OnFormDataUpdateAfter later writes back into the
        /// form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_QC_TestProtocolGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reloads the form from the document kept by OnFormDataUpdateBefore, then unfreezes it
            // on both the success and the error path, since there is no finally block.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // Here the error is shown in the status bar instead of being passed through the
                // bubble flag.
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
                ITestProtocolGroup UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_QC_TestProtocolGroup);
                (UDO as UIUDOBean).LoadFromForm(tempForm, true);
                // CanDelete decides whether the group may be removed; a refusal uses its own
                // message with no error text attached.
                if (!UDO.CanDelete()) { base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted")); }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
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
                ITestProtocolGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_QC_TestProtocolGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                // After loaded values are written back, any mode other than view mode is set to OK
                // mode, which marks the form as matching the stored record; view mode is left
                // unchanged.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { tempForm.Freeze(false); }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form type compared here is the same id given to the EnableEvent attribute, so
            // only that form's events are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp";
        }
    }
}
