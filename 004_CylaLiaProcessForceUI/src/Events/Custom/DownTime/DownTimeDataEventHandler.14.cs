/*
 * Runs the down-time document logic behind a form's add, update, delete and load data events. Each
 * handler gets a down-time document from UdoFactoryClass, fills it from the form and lets it check
 * or adjust the form's data. The add and update "before" handlers store the form and document in
 * the shared fields tempForm and tempUdo. The matching "after" handlers read those fields back to
 * call AfterUpdate and reload the form, so they depend on the before handler having run for the
 * same action. A failed check or an exception shows a status-bar error and passes false to
 * SetBubbleEvent.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.DownTime;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    [EnableEvent("DORBEFEN_DownTime")]
    class DownTimeDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Kept in the shared field so OnFormDataAddAfter can reload this same form after
                // the add.
                tempForm = form;
                // The "as" cast yields null if the factory result is not an IDownTime; the calls
                // below would then throw and end up in the catch block.
                tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otWorkstationDownTime) as IDownTime);

                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                // When LoadToFormBeforeAdd returns false, the document's ErrorDescription is shown
                // to the user and passed to SetBubbleEvent(false, ...).
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                // Any exception gets the same response as a failed check, and is also registered
                // with ExceptionHandler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Runs on success, on a failed check and on an exception, so the form is always
                // unfrozen when the handler ends.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The count is read once, and every user data source from index 0 to count-1 has its
            // value set to an empty string.
            var itemsCount = businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count;
            var dataSources = businessObjectInfo.CurrentForm.DataSources.UserDataSources;
            for (int i = 0; i < itemsCount; i++)
            {
                dataSources.Item(i).Value = "";
            }
            // The collection is released as a COM object once the loop is done, and dataSources is
            // not used after this point.
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
            // Uses the document and form stored by OnFormDataAddBefore, passing the add's
            // ActionSuccess to AfterUpdate before the form is reloaded.
            try
            {
                (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception exce)
            {
                // The form is unfrozen on the error path as well, so a failed reload does not
                // leave it frozen.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exce.Message);
                ExceptionHandler.RegisterError(exce.Message, true, exce);
            }
        }

        /// <summary>
        /// OnFormDataUpdateBefore
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Looks the form up by FormUID in the application's Forms collection and stores it
                // for OnFormDataUpdateAfter.
                tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

                tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otWorkstationDownTime) as IDownTime);

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, e.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a short-number user data source "Load" with length 1; the empty catch
                // ignores any failure, so the steps below still run.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }

            try
            {
                (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception exce)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exce.Message);
                ExceptionHandler.RegisterError(exce.Message, true, exce);
            }
            // Sets "Load" to "1" on tempForm after the reload; this runs whether or not the reload
            // succeeded, and any failure is ignored.
            try
            {
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Unlike the add and update handlers, this one freezes the form itself, and its
                // finally block unfreezes it.
                form.Freeze(true);
                // A local document is enough here, because nothing after the delete reads it back.
                var downTime = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otWorkstationDownTime) as IDownTime);

                (downTime as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns false, its ErrorDescription is shown and
                // SetBubbleEvent(false) is called without a message.
                if (!downTime.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", downTime.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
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
                var downTime = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otWorkstationDownTime) as IDownTime);

                (downTime as UIUDOBean).LoadFromForm(form);
                (downTime as UIUDOBean).LoadToFormAfterLoad(form);
                // After loading, a form in view mode keeps that mode, and any other mode is set to
                // OK mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
