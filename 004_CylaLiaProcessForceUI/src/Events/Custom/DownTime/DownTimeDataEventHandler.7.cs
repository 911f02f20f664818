/*
 * Runs the down-time form's add, update, delete and load data events through a down-time document
 * built by UdoFactoryClass. Each Before handler copies the form's values into a new document and
 * checks it. If the check fails or an error is thrown, it shows a status-bar error and cancels the
 * operation with SetBubbleEvent(false). The add and update handlers share the tempForm and tempUdo
 * fields, so each After handler depends on its Before handler having run first for the same
 * operation. The After handlers call AfterUpdate with the action's success flag and then redraw
 * the form from that same document.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.DownTime;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Connection;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    /// <summary>
    /// Binds this handler to data events of the DORBEFEN_DownTime form type; other forms never reach
    /// it.
    /// </summary>
    [EnableEvent("DORBEFEN_DownTime")]
    class DownTimeDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                try
                {
                    // Kept in fields so OnFormDataAddAfter can reuse this form and document once
                    // the add completes.
                    tempForm = form;
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptDownTimePoco) as IDownTime;
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    // A false result means the document rejected the add, and its ErrorDescription
                    // carries the reason shown to the user.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((tempUdo as IUDOBean)).ErrorDescription);
                        // Returning false through the bubble event stops the add from reaching the
                        // database.
                        SetBubbleEvent(false, ((tempUdo as IUDOBean)).ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while building or checking the document also cancels the add,
                    // so a half-read form is never saved.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Runs on success and on failure, so the form is never left frozen.
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The count is read once before the loop, so the loop visits the sources present
                // at that moment.
                int count = businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count;
                SAPbouiCOM.UserDataSources dataSources = businessObjectInfo.CurrentForm.DataSources.UserDataSources;
                // Every user data source is blanked before the document is redrawn on the form.
                for (int i = 0; i < count; i++)
                    dataSources.Item(i).Value = "";
                // Releases the COM wrapper for the data-source collection once the loop no longer
                // needs it.
                Memory.ReleaseComObject(dataSources);

                try
                {
                    (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Unfreezes the form on both the success path and the catch path.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    // A failure here is only reported, because the add has already happened.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Looks the form up by its UID in the application's Forms collection instead of
                // using CurrentForm, and stores it for OnFormDataUpdateAfter.
                tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptDownTimePoco) as IDownTime;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result blocks the update, and the document's ErrorDescription is shown
                // to the user.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((tempUdo as IUDOBean)).ErrorDescription);
                    SetBubbleEvent(false, ((tempUdo as IUDOBean)).ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the update after it is shown and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, ex.Message);
            }
        }
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds a one-character numeric "Load" source to the form. A failure, such as
                    // the source already existing from an earlier update, is ignored.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception) { }

                // Uses the tempUdo and tempForm values set by OnFormDataUpdateBefore for this same
                // update.
                try
                {
                    (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // Set only after LoadToForm has run, so the "Load" value becomes "1" once the
                    // form has been redrawn. A failure here is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception) { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while it is read; the finally block
                    // unfreezes it.
                    form.Freeze(true);
                    // Uses a local document, so deleting neither reads nor changes the shared
                    // fields.
                    IDownTime downTime = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptDownTimePoco) as IDownTime;
                    (downTime as UIUDOBean).LoadFromForm(form);
                    // CanDelete decides whether the delete may go on. When it refuses, the event
                    // is cancelled without a bubble message, and only the status-bar error is
                    // shown.
                    if (!((IUDOBean)downTime).CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((IUDOBean)downTime).ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // An exception also cancels the delete.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the loaded record is read and
                    // written back to it.
                    form.Freeze(true);
                    IDownTime downTime = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptDownTimePoco) as IDownTime;
                    (downTime as UIUDOBean).LoadFromForm(form);
                    (downTime as UIUDOBean).LoadToFormAfterLoad(form);
                    // Resets an editable form to OK mode after LoadToFormAfterLoad, so a freshly
                    // loaded record is not treated as changed. A form in view mode is left as it
                    // is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // Load errors are reported but not rethrown, and the finally block still
                    // unfreezes the form.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
