/*
 * Runs the reason-group form's data events in SAP Business One. Before add, update and delete, and
 * after load, it builds a reason-group UDO through UdoFactoryClass, fills it from the form, and
 * lets the UDO check or rewrite the form. A rejection or exception in a before-event calls
 * SetBubbleEvent(false, ...) with a translated message to stop the operation; after-events can
 * only show the error in the status bar. Update is split across two events: OnFormDataUpdateBefore
 * stores the form and UDO in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so the
 * two must run in that order on the same handler instance. Exceptions are logged through
 * ExceptionHandler.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Javascript;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonGroup;
using SAPbouiCOM;
using CylaLia.Core.DI;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonGroup
{
    [EnableEvent("DORBEFEN_ReasonGrp")]
    partial class ReasonGroupDataEventHandler : ApplicationDataEvent
    {
        public ReasonGroupDataEventHandler() : base() { }

        /// <summary>
        /// Freezes the form while the UDO reads and writes it, then unfreezes it in the finally
        /// block.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReasonGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ReasonGrp);
                (udo as UIUDOBean).LoadFromForm(form);
                
                // A false result from LoadToFormBeforeAdd means the UDO rejected the data; its
                // ErrorDescription becomes the message and the add is cancelled.
                if(!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (System.Exception e)
            {                    
                // The catch also cancels, so an unexpected error never lets the add go through.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Runs on success, rejection and exception alike, so the form never stays frozen
                // and its COM reference is released even when the add is cancelled.
                form.Freeze(false);
                Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and UDO are kept in fields so OnFormDataUpdateAfter can reload the same
                // instance; this handler never freezes the form here and releases it only on a
                // cancel, and update-after unfreezes the stored form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ReasonGrp);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // The update is cancelled here, so the stored form is released and cleared in
                    // this method rather than in OnFormDataUpdateAfter; tempUdo is left as it is.
                    Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                // tempForm may still be null if the exception came from reading CurrentForm, hence
                // the check before release.
                if (tempForm != null)
                    Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Writes tempUdo's state back into the form stored by OnFormDataUpdateBefore, then
        /// unfreezes it; the finally block releases and nulls tempForm.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                // The form is unfrozen on both paths; the finally block releases it.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IReasonGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ReasonGrp);
                (udo as UIUDOBean).LoadFromForm(form);
                
                // CanDelete is the UDO's own check; a false result blocks the delete with a fixed
                // message that carries no detail.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (System.Exception e)
            {                   
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IReasonGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ReasonGrp);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // After LoadToFormAfterLoad has written to the form, setting OK mode marks it as
                // unchanged; view mode is left alone so a read-only form stays read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                // This is an after-event, so the error is shown in the status bar instead of
                // cancelling anything.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for forms whose FormTypeEx is exactly "DORBEFEN_ReasonGrp"; any
            // other form type is declined.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonGrp";
        }
    }
}
