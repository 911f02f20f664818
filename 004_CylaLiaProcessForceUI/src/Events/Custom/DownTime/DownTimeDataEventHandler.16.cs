/*
 * Handles SAP Business One form data events for the down time document. Before an add, update or
 * delete, each handler builds a fresh down time object from the form, runs its checks, and cancels
 * the event with a status bar message when they fail. After an add or update, the handlers finish
 * the stored object and reload it into the form. The fields tempUdo and tempForm carry state from
 * a before handler to the matching after handler, so each after event relies on its before event
 * having run first on this handler. Errors are shown on the status bar and registered with
 * ExceptionHandler rather than rethrown.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.DownTime;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using SAPbouiCOM;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.DI.Tools;
    using PostSharp.Patterns.Diagnostics;
    using ApprovalFlow;

    [EnableEvent("DORBEFEN_DownTime")]
    internal partial class DownTimeDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // The object is stored in tempUdo rather than a local so that OnFormDataAddAfter
                // can finish the same instance once the add has run.
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.DORBEFEN_DOWNTIME) as IDownTime;
                (tempUdo as UIUDOBean).LoadFromForm(currentForm, true);
                // When LoadToFormBeforeAdd reports failure, SetBubbleEvent(false, ...) cancels the
                // add and passes the object's ErrorDescription along with it.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false, tempUdo.ErrorDescription);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                // The form is unfrozen on every path: success, rejection or exception.
                currentForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After an add, every user data source on the form is reset to an empty string, one
            // index at a time from 0 to Count - 1.
            int count = businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count;
            var userDataSources = businessObjectInfo.CurrentForm.DataSources.UserDataSources;
            for (int i = 0; i < count; i++)
            {
                userDataSources.Item(i).Value = "";
            }
            // The collection obtained from the form is a COM object, so its reference is released
            // once the loop is done.
            Memory.ReleaseComObject(userDataSources);
            // tempForm is taken from this event's form here, while tempUdo still holds the object
            // built in OnFormDataAddBefore.
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen in both the success branch and the catch branch, so a
                // failure in AfterUpdate or LoadToForm does not leave it frozen.
                tempForm.Freeze(false);
            }
            catch (Exception ex2)
            {
                tempForm.Freeze(false);

                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex2.Message });
                ExceptionHandler.RegisterError(ex2.Message, true, ex2);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the add path, this handler looks the form up by its UID through the
                // application and keeps it in tempForm for OnFormDataUpdateAfter.
                tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_DOWNTIME) as IDownTime;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // No return follows a failed check, but nothing else runs after it, so cancelling
                // the bubble is the last step either way.
                if(!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, ex.Message);
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
               var userDataSources = businessObjectInfo.CurrentForm.DataSources.UserDataSources;
                // This adds a one-character short-number user data source named "Load". Any error
                // is swallowed, so a failed Add does not stop the reload below.
                userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {               
            }

            try
            {
                (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex2)
            {
                tempForm.Freeze(false);

                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex2.Message });
                ExceptionHandler.RegisterError(ex2.Message, true, ex2);
            }
            try
            {
                // "Load" is set to "1" only after the object has been reloaded into the form.
                // Errors here are also ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";

            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen while the object is read and checked, and the finally
                // block below releases it.
                currentForm.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_DOWNTIME) as IDownTime;
                (udo as UIUDOBean).LoadFromForm(currentForm);
                // When CanDelete returns false, the delete is cancelled. Unlike the add and update
                // paths, SetBubbleEvent gets no message here.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { udo.ErrorDescription });
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IDownTime udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_DOWNTIME) as IDownTime;
                (udo as UIUDOBean).LoadFromForm(currentForm);
                (udo as UIUDOBean).LoadToFormAfterLoad(currentForm);
                // After LoadToFormAfterLoad fills the form, view mode is kept as it is, and any
                // other mode is set to OK mode.
                if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                    currentForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors are only reported and registered. The load itself is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }
    }
}
