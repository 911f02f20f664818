/*
 * Handles the data events of a down-time document form. Each handler builds a new down-time
 * document through the factory and fills it from the form. The document then validates the data or
 * writes values back to the form. A failed check shows a status-bar error and cancels the event
 * with SetBubbleEvent(false). The add and update "before" handlers store the form and document in
 * the fields tempForm and tempUdo, and the matching "after" handlers read them back, so a before
 * handler must run ahead of its after handler.
 */
using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{

    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using SAPbouiCOM;
    using PostSharp.Patterns.Diagnostics;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Core.ProcessOrder;
    using CylaLia.ProcessForce.API.Documents.DownTime;


    [EnableEvent("DORBEFEN_DownTime")]
    internal class DownTimeDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Stored in the field so that OnFormDataAddAfter can write the document back
                    // into this same form once the add finishes.
                    tempForm = form;
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptDownTime) as IDownTime;
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    // When the document's pre-add step returns false, the add is stopped and the
                    // document's ErrorDescription explains why.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        // Passing false cancels the add, and the message travels with the
                        // cancellation.
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false, ex.Message);

                }
                finally { form.Freeze(false); }
            }
            catch (Exception)
            {
                // A bare throw rethrows the exception and keeps its original stack trace. The same
                // pattern closes every handler below.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After an add, every user data source value is set to an empty string, which
                // clears the form's unbound fields. When the count is zero, the loop does nothing.
                var userDataSourceCount = businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count; var userDataSources = businessObjectInfo.CurrentForm.DataSources.UserDataSources;
                for (var i = 0; i < userDataSourceCount; i++)
                    userDataSources.Item(i).Value = "";
                // Releases the COM wrapper for the collection, so userDataSources must not be used
                // after this line.
                Memory.ReleaseComObject(userDataSources);

                // Depends on tempUdo and tempForm having been set by OnFormDataAddBefore. If
                // tempUdo is null, the call on the failed cast throws and lands in the catch
                // below.
                try
                {
                    (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);

                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    // Unfreezes here as well, so the form is unfrozen on both the success path and
                    // the failure path.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception)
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
                    // Finds the form through the application's Forms collection by FormUID and
                    // keeps it for OnFormDataUpdateAfter.
                    tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptDownTime) as IDownTime;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    // A false result from the pre-update step cancels the update, just as the add
                    // path does.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Makes sure a one-digit short-number user data source named "Load" exists. Any
                // failure here, such as the source already existing, is ignored.
                try { businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1); }
                catch (Exception) { }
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
                // Sets "Load" to "1" after the document has been written back to the form. A
                // failure is ignored, just as with the Add above.
                try { tempForm.DataSources.UserDataSources.Item("Load").Value = "1"; }
                catch (Exception) { }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the document reads from it. The
                    // finally block always unfreezes it.
                    form.Freeze(true);
                    // Uses a local document rather than tempUdo, because no after-delete handler
                    // reads it back.
                    var tempUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptDownTime) as IDownTime;
                    (tempUDO as UIUDOBean).LoadFromForm(form);
                    // When CanDelete returns false, the delete is cancelled and the document's
                    // ErrorDescription is shown. No message is passed to SetBubbleEvent.
                    if (!tempUDO.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUDO.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally { form.Freeze(false); }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var tempUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptDownTime) as IDownTime;

                    (tempUDO as UIUDOBean).LoadFromForm(form);
                    (tempUDO as UIUDOBean).LoadToFormAfterLoad(form);

                    // The document has just written values into the form. Any mode other than view
                    // mode is reset to OK mode so the form is not left marked as changed.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // A load error is shown and registered, but nothing is cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally { form.Freeze(false); }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
