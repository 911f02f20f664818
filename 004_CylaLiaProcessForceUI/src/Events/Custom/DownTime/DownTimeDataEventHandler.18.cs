/*
 * Connects the DORBEFEN_DownTime form's data events to a down-time document object built through
 * UdoFactoryClass. On add and update, the Before handler loads the object from the form and runs
 * its pre-save step. If that step fails, it shows a status-bar error and cancels the save. It
 * keeps the object in tempUdo (and, for update, the form in tempForm) so the matching After
 * handler can pass ActionSuccess to AfterUpdate and write the object back to the form. Delete and
 * load each use a new local object: delete asks CanDelete before allowing the action, and load
 * refreshes the form and puts it in OK mode unless it is in view mode.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.DownTime;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    [EnableEvent("DORBEFEN_DownTime")]
    internal partial class DownTimeDataEventHandler : ApplicationDataEvent
    {
        #region Add

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tmpOForm = businessObjectInfo.CurrentForm;
            try
            {
                // The object goes into the tempUdo field rather than a local so OnFormDataAddAfter
                // can call AfterUpdate on this same instance, which relies on this handler running
                // first.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CTProcessForceDownTime_OBJECT_TYPE) as IDownTime;
                (tempUdo as UIUDOBean).LoadFromForm(tmpOForm, true);
                // A false result from LoadToFormBeforeAdd is treated as a rejected add, with the
                // reason taken from the object's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tmpOForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    // Cancelling the bubble stops the add, so nothing is saved when the pre-add
                    // step fails.
                    SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception is shown on the status bar, registered with ExceptionHandler and
                // also cancels the add.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, ex.Message);
            }
            finally

            {
                // The form is unfrozen on every path, including after an exception.
                tmpOForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After the add, every user data source on the form, indexed 0 to Count-1, is reset to
            // an empty string.
            int count = businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count;
            UserDataSources userDataSources = businessObjectInfo.CurrentForm.DataSources.UserDataSources;
            for (int i = 0; i < count; i++)
                userDataSources.Item((object)i).Value = "";
            // The COM wrapper for the collection is released once the loop is finished with it.
            Memory.ReleaseComObject((object)userDataSources);
            // The form is looked up by FormUID here because OnFormDataAddBefore does not set
            // tempForm.
            tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
            // ActionSuccess tells the object whether the add went through; LoadToForm then writes
            // the object's resulting state back to the form.
            try
            {
                (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                // Freeze(false) is repeated in the catch because the try may fail before it
                // reaches its own call.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (object)ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        #endregion

        #region Update

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is kept in tempForm so OnFormDataUpdateAfter writes back to the same
                // form without looking it up again.
                tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CTProcessForceDownTime_OBJECT_TYPE) as IDownTime;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (object)tempUdo.ErrorDescription);
                    SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (object)ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a short-number user data source "Load" of length 1. Any exception is
                // ignored, so the rest of the handler still runs if the add fails.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception ex)
            {

            }
            // Uses the tempUdo and tempForm that OnFormDataUpdateBefore stored, so it depends on
            // that handler having run for this update.
            try
            {
                (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (object)ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // "Load" is set to "1" only after the form has been refreshed, and any failure
                // here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception ex)
            { }
        }

        #endregion

        #region Delete

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tmpOForm = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen while the object is loaded and checked, and the finally
                // block unfreezes it.
                tmpOForm.Freeze(true);
                // A new local object is used, loaded from the form without the extra flag that add
                // and update pass, and asked whether the record may be deleted.
                IDownTime udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CTProcessForceDownTime_OBJECT_TYPE) as IDownTime;
                (udo as UIUDOBean).LoadFromForm(tmpOForm);
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    // Cancelling the bubble blocks the delete; the reason appears only on the
                    // status bar, not in SetBubbleEvent.
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                tmpOForm.Freeze(false);
            }
        }
        #endregion
        #region Load
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tmpOForm = businessObjectInfo.CurrentForm;
            try
            {
                tmpOForm.Freeze(true);
                // This local tempUdo shadows the field, so a load does not replace the object kept
                // by the add or update handlers.
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CTProcessForceDownTime_OBJECT_TYPE) as IDownTime;
                (tempUdo as UIUDOBean).LoadFromForm(tmpOForm);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tmpOForm);
                // A form in view mode stays in view mode. Any other mode is set to OK mode, so the
                // freshly loaded record is not shown as having unsaved changes.
                if (tmpOForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tmpOForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                // Load errors are only reported and registered; nothing is cancelled at this
                // point.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tmpOForm.Freeze(false);
            }
        }
        #endregion
    }
}
