/*
 * Handles the add, update, delete and load data events of a down-time form by building a DownTime
 * document from the form's contents and letting that document check the data or fill the form
 * back. Each before-handler builds a new document from the form; if its check fails or throws, it
 * shows a status-bar error, registers any exception and cancels the event through
 * SetBubbleEvent(false). Add and update share the tempForm and tempUdo fields, so the
 * before-handler must run first: the matching after-handler calls AfterUpdate on that same
 * document and reloads that same form. Delete and load use local objects and share no state.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.DownTime;
    using SAPbouiCOM;

    /// <summary>
    /// The attribute ties this handler to the "DORBEFEN_DownTime" key; every handler below
    /// overrides an ApplicationDataEvent hook.
    /// </summary>
    [EnableEvent("DORBEFEN_DownTime")]
    internal class DownTimeDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is kept in the tempForm field so that OnFormDataAddAfter reloads the
            // same form that was checked here.
            tempForm = businessObjectInfo.CurrentForm;

            try
            {
                // A fresh document is created on each add, so values from an earlier event cannot
                // leak into this check.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DownTime) as IDownTime;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // A false result means the document rejected the data; its ErrorDescription is
                // both shown and passed with the cancelled event.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    base.SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Runs on success, rejection and exception alike, so the form is never left frozen
                // when this handler exits.
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // clear User DataSources
            int itemsCount = businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count;
            // The count is read once before the loop, and each value is set to an empty string by
            // index from 0 to count minus 1.
            UserDataSources uInfo = businessObjectInfo.CurrentForm.DataSources.UserDataSources;

            for (int i = 0; i < itemsCount; i++)
            {
                uInfo.Item(i).Value = "";
            }

            // The collection wrapper is released only after the loop, because the loop still uses
            // it.
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uInfo);

            // load data to form

            try
            {
                (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                // The form is unfrozen in both the success and catch branches, so a failed reload
                // still leaves it usable.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The field is set here, as in the add path, so OnFormDataUpdateAfter reloads
                // the same form that was checked.
                tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DownTime) as IDownTime;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // Same rule as on add: a false result cancels the update and shows the document's
                // own error text.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    base.SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                base.SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from Add is swallowed, so a failure here does not stop the reload
                // below.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            {
            }

            try
            {
                (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                // AfterUpdate receives ActionSuccess, so the document is told whether the update
                // went through before the form is refilled.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            try
            {
                // The "Load" value is set to "1" only after the reload has been attempted; any
                // error here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A local variable hides the tempForm field here, so deleting never changes the form
            // that the add or update path stored.
            Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);

                IDownTime tempObject = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DownTime) as IDownTime;

                (tempObject as UIUDOBean).LoadFromForm(tempForm);

                // CanDelete decides alone; on false the event is cancelled without a message and
                // the record stays.
                if (!(tempObject as IUDOBean).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempObject.ErrorDescription);
                    base.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                base.SetBubbleEvent(false);
            }
            finally
            {
                // Unfreezes the form that was frozen just inside the try block.
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);

                IDownTime tempObject = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DownTime) as IDownTime;

                (tempObject as UIUDOBean).LoadFromForm(tempForm);

                (tempObject as UIUDOBean).LoadToFormAfterLoad(tempForm);

                // A form in view mode keeps that mode; any other mode becomes OK mode after the
                // reload, e.g. a form left in update mode by the fill shows as unchanged.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                // Load errors are shown and registered, but the event is not cancelled, because
                // the data has already been loaded.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
    }
}
