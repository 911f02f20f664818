/*
 * Handles data events for a down-time document form. Before an add or update, it builds a
 * down-time document from the form, lets it validate and write back to the form, and cancels the
 * action with a status-bar error when that fails. The before-add and before-update handlers store
 * the form and document in the tempForm and tempUdo fields. The matching after handlers reuse them
 * to pass the action's success flag to AfterUpdate and to refill the form. Delete and load work
 * only with local objects: delete asks the document whether it may be removed, and load rebuilds
 * the form from the loaded record.
 */
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ressources;
using CylaLia.ProcessForce.API.Documents.DownTime;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using FilterImpl = CylaLia.Core.DI.Database.Queries.QueryStructures.Filter;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    [EnableEvent("DORBEFEN_DownTime")]
    class DownTimeDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This local shadows the tempForm field, so the form captured here is also copied to
            // the field, which OnFormDataAddAfter reads.
            Form tempForm;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                this.tempForm = tempForm;
                try
                {
                    // The factory creates an empty down-time document from an empty key, and
                    // LoadFromForm then fills it from the form; the true argument is passed in the
                    // add and update paths but not for delete or load.
                    tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_DownTime) as IDownTime);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    // A false result means the document rejected the add; its ErrorDescription is
                    // shown and also passed to SetBubbleEvent(false, ...), the same call the catch
                    // below makes on an exception.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Being in finally, this unfreezes the form whether validation passed, failed
                    // or threw.
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                // A bare throw rethrows with the original stack trace, so failures outside the
                // inner try, such as reading CurrentForm or unfreezing, reach the caller.
                throw;
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            int count;
            UserDataSources uds;
            try
            {
                // After an add, every user data source on the form is blanked; with three sources,
                // indices 0, 1 and 2 are each set to "".
                count = businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count;
                uds = businessObjectInfo.CurrentForm.DataSources.UserDataSources;

                for (int i = 0; i < count; i++)
                {
                    uds.Item(i).Value = "";
                }
                // The collection's COM reference is released once the loop is done, before the
                // document step runs.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                // tempUdo and tempForm are the objects stored by OnFormDataAddBefore; AfterUpdate
                // receives ActionSuccess, and LoadToForm then writes the document back onto the
                // form.
                try
                {
                    (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (System.Exception ex)
                {
                    // Unfreezing is repeated here because an exception in AfterUpdate or
                    // LoadToForm skips the call inside the try.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Unlike the add path, the form is looked up by FormUID in the application's
                    // Forms collection and kept in the field for OnFormDataUpdateAfter.
                    tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

                    tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_DownTime) as IDownTime);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                    // As for add, a false result shows the document's ErrorDescription and passes
                    // false to SetBubbleEvent.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds a short-number user data source named Load with size 1; the exception
                    // raised when it already exists is ignored, so repeated updates on one form do
                    // not fail here.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (System.Exception)
                {
                    // already exist it's ok
                }
                try
                {
                    (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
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
                    // Once the document has refilled the form, Load is set to "1"; any failure to
                    // set it is ignored so it cannot affect the rest of the handler.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (System.Exception)
                {
                    // already set it's ok
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Delete uses only locals and leaves the tempForm and tempUdo fields untouched.
            Form tempForm;
            IDownTime tempDocument;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    tempDocument = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_DownTime) as IDownTime);
                    (tempDocument as UIUDOBean).LoadFromForm(tempForm);

                    // CanDelete decides whether the delete may go ahead; on false the document's
                    // ErrorDescription is shown and SetBubbleEvent(false) is called without a
                    // message.
                    if (!tempDocument.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempDocument.ErrorDescription);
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
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // The form stays frozen while the document reads from it and writes back, and
                    // the finally block unfreezes it.
                    tempForm.Freeze(true);
                    IDownTime temp =
                        (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_DownTime) as IDownTime);

                    (temp as UIUDOBean).LoadFromForm(tempForm);
                    (temp as UIUDOBean).LoadToFormAfterLoad(tempForm);
                    // A form in view mode keeps that mode; any other mode is set to OK mode after
                    // the document's values are written back.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                        tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
    }
}
