/*
 * Handles data events for a work registration form. Before add, update or delete, it builds a work
 * registration document, fills it from the form and cancels the action if the document's check
 * fails or throws. Update is split across two events that share the tempForm and tempUdo fields:
 * the before handler fills them, and the after handler writes the document back and unfreezes the
 * form, so it relies on the before handler having run first.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.WorkRegistration;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
    [ExtreemeLogger, EnableEvent("DORBEFEN_WorkReg")]
    internal partial class WorkRegistrationDataEventHandler : ApplicationDataEvent
    {
        public WorkRegistrationDataEventHandler()
        {
            
        }

        /// <summary>
        /// Each add starts from a fresh document built from the current form, so it does not depend
        /// on state from earlier events.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var tempUdo = UdoFactoryClass
                                  .CreateDocument(String.Empty, ObjectTypes.PF_WorkRegistration) as
                              IWorkRegistration;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                // A false result cancels the add through SetBubbleEvent(false), and the document's
                // ErrorDescription is shown as the reason.
                if (!((UIUDOBean) tempUdo).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                
               
            }catch (Exception ex)
            {
                // Any exception is treated like a failed check: it shows the message and cancels
                // the add.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                    ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                // The form is unfrozen whether or not the add was cancelled.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The form and document go into fields rather than locals because the after-update handler
        /// reuses them.
        /// </summary>
        public override void OnFormDataUpdateBefore( ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo =
                    UdoFactoryClass
                        .CreateDocument(String.Empty, ObjectTypes.PF_WorkRegistration) as
                    IWorkRegistration;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // On success the form is left frozen on purpose and is unfrozen in
                // OnFormDataUpdateAfter; it is unfrozen here only when the update is cancelled.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm)) {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        (tempUdo as UIUDOBean).ErrorDescription);
                    SetBubbleEvent(false);
                }
               
            }
            catch (Exception ex)
            {
                // If the exception comes from CurrentForm itself, tempForm may still be null or
                // hold the form from an earlier update.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                    ex.Message);
                SetBubbleEvent(false);
            }
        }
        /// <summary>
        /// Works on the form and document stored by OnFormDataUpdateBefore, not on
        /// businessObjectInfo.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any failure here is ignored, such as when a "Load" source already exists on the
                // form from an earlier update, so the reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {

            }
        
            // The form is unfrozen on both the success and failure paths, which ends the freeze
            // begun in OnFormDataUpdateBefore.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                    ex.Message);
            }
            try
            {
                // Runs after the reload whether or not it failed, and any error is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var tempUdo = UdoFactoryClass
                                  .CreateDocument(String.Empty, ObjectTypes.PF_WorkRegistration) as
                              IWorkRegistration;
                (tempUdo as UIUDOBean).LoadFromForm(form);

                // Unlike add and update, deletion is decided by CanDelete and not by a
                // form-loading check.
                if (!tempUdo.CanDelete()) {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex) {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
                    ex.Message);
                SetBubbleEvent(false);
            }
            finally {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
       
                var tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.PF_WorkRegistration) as
                              IWorkRegistration;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToForm(form);
                // A form in view mode keeps that mode; any other form ends in OK mode after its
                // values are written back.
                if (form.Mode!=BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
               
            }
            catch (Exception ex)
            {
                // Load errors are only shown, since there is no action here to cancel.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError",
                    ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            // Only events from the form type "DORBEFEN_WorkReg" reach these handlers.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_WorkReg";
        }
    }
}
