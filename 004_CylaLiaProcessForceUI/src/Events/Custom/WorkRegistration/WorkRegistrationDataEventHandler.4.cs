/*
 * Checks and refreshes work registration forms around SAP Business One data events. Before an add,
 * update or delete, each handler builds a fresh work registration object from the form's current
 * contents and asks it to validate. If validation fails or anything throws, it shows the object's
 * error text and sets the bubble flag to false so the action stops. After a load or an update, the
 * object's data is written back into the form. Update is split across two calls that share the
 * instance fields tempForm and tempUdo. The before-update handler must run first, and it leaves
 * the form frozen for the after-update handler to release.
 */
using CylaLia.Core.UI.Events;
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.WorkRegistration;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Tools;


namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
    [EnableEvent("DORBEFEN_WorkReg")]
    partial class WorkRegistrationDataEventHandler : ApplicationDataEvent
    {
        public WorkRegistrationDataEventHandler() : base()
        { }

        /// <summary>
        /// The finally block releases the freeze on every path, whether validation passes, fails or
        /// throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IWorkRegistration tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otWorkRegistration) as IWorkRegistration;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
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
                tempForm.Freeze(false);
            }
        }


        /// <summary>
        /// Assigns the instance fields instead of locals so that OnFormDataUpdateAfter reuses this
        /// form and object. On success the freeze stays on until that handler ends.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otWorkRegistration) as IWorkRegistration;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    // Unfreezes before showing the message because, once the update is blocked,
                    // the after-update handler that would normally unfreeze does not run.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                // The failure path unfreezes here; the after handler is not reached on a
                // blocked update.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Depends on tempForm and tempUdo set by OnFormDataUpdateBefore. The "Load" user data
        /// source is added before LoadToForm and set to "2" after it, so code reading it can tell a
        /// reload is under way. Errors from these two steps are swallowed, so a failed add or set
        /// never blocks the reload.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);

            }
            catch (Exception)
            { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Ends the freeze started in OnFormDataUpdateBefore.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
            try
            {
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
            }
            catch (Exception)
            { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IWorkRegistration tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otWorkRegistration) as IWorkRegistration;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // Deletion depends only on CanDelete. A false result shows ErrorDescription and
                // cancels the delete.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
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
                tempForm.Freeze(false);
            }



        }

        /// <summary>
        /// Reads the loaded form into an object and writes it back, so whatever LoadToForm adds
        /// appears after each load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                IWorkRegistration tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otWorkRegistration) as IWorkRegistration;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Switches to OK mode unless the form is in view mode, which is kept as it is.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // This is an after event, so on failure the bubble flag is not touched and only
                // the message is shown.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);

            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {

            // Handles only forms whose type matches the id named in the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_WorkReg";
        }
    }
}
