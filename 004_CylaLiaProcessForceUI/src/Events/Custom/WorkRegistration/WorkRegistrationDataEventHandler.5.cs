/*
 * Checks and refreshes the work registration form around its add, update, delete and load data
 * events. Each handler builds a work registration document through the factory, fills it from the
 * form with LoadFromForm, and then validates it or writes it back. When a check fails or an
 * exception is thrown, it shows a status bar error and calls SetBubbleEvent(false). The update
 * pair shares tempForm and tempUdo: OnFormDataUpdateBefore sets them, and OnFormDataUpdateAfter
 * reuses them, so the before handler must run first.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.WorkRegistration;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_WorkReg")]
    partial class WorkRegistrationDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public WorkRegistrationDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends form redraw while the document reads and writes form items;
                // the finally block releases it on every path.
                currentForm.Freeze(true);
                IWorkRegistration workRegistration = UdoFactoryClass.CreateDocument("", ObjectTypes.otWorkRegistration) as IWorkRegistration;
                (workRegistration as UIUDOBean).LoadFromForm(currentForm);
                // A false result means the document rejected the add, and the reason is read from
                // ErrorDescription.
                if (!(workRegistration as UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", workRegistration.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Unlike the add and delete handlers, this one has no finally block, so on success the
        /// form stays frozen until OnFormDataUpdateAfter unfreezes it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in shared state rather than a local, because the after-update handler
                // reloads this same form with this same document.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otWorkRegistration) as IWorkRegistration;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    // The freeze is released here only on failure, since no after-update step will
                    // follow to release it.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Assumes OnFormDataUpdateBefore already set tempForm and tempUdo for this update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The empty catch lets the update go on if Add throws, for example when an earlier
                // update already created "Load" on this form.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
            // Errors are ignored here, so a missing "Load" source does not break the handler.
            try { tempForm.DataSources.UserDataSources.Item("Load").Value = "2"; } catch { }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IWorkRegistration wr = UdoFactoryClass.CreateDocument("", ObjectTypes.otWorkRegistration) as IWorkRegistration;
                (wr as UIUDOBean).LoadFromForm(currentForm);
                // Deletion is decided only by the document's CanDelete check on the values read
                // from the form.
                if (!wr.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", wr.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IWorkRegistration wr = UdoFactoryClass.CreateDocument("", ObjectTypes.otWorkRegistration) as IWorkRegistration;
                (wr as UIUDOBean).LoadFromForm(currentForm);
                (wr as UIUDOBean).LoadToForm(currentForm);
                // Reloading writes to form items, so the form is set to OK mode afterward unless
                // it is in view mode, which is left as it is.
                if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_WorkReg" are handled, which matches the
            // EnableEvent attribute on the class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_WorkReg";
        }
    }
}
