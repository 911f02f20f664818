/*
 * Handles the add, update, delete and load data events of a form bound to the DownTime document.
 * Each handler creates a fresh document through the factory and fills it from the form. The
 * before-add and before-update handlers then run the document's checks and cancel the event
 * through SetBubbleEvent(false) when they fail. Those two handlers keep the document in the shared
 * tempUdo field, and the before-update handler also keeps the form in tempForm. The matching after
 * handlers reuse those fields to call AfterUpdate and to reload the form, so each after event
 * depends on its before event having run on this same handler instance.
 */
using CylaLia.ProcessForce.API.Documents.Operation;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API;
using CylaLia.Core.Exceptions;
using CylaLia.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    /// <summary>
    /// The attribute links this handler to the event key given in the string; events raised for
    /// that key are sent to the overrides below.
    /// </summary>
    [EnableEvent("DORBEFEN_DownTime")]
    class DownTimeDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Checks the form data before an add. The built document stays in tempUdo so that
        /// OnFormDataAddAfter can finish the add with it.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The document is created with an empty key, so it holds nothing until
                // LoadFromForm copies the form's values into it.
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTime) as  API.Documents.DownTime.IDownTime;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(form, true);
                // A false result means the document's pre-add logic rejected the data, and
                // ErrorDescription holds the reason.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    // Passing false cancels the add, so the record is never written.
                    this.SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add. It is shown to the user and also recorded
                // through RegisterError.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Runs on success, on rejection and on exceptions alike, so the form never stays
                // frozen.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Runs after the add. It relies on tempUdo having been set by OnFormDataAddBefore.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stores the form in tempForm, because the before-add handler only used a local
                // variable for it.
                tempForm = businessObjectInfo.CurrentForm;
                var userDataSourcesCount = businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count;
                var userDataSource = businessObjectInfo.CurrentForm.DataSources.UserDataSources;
                // Clears the value of every user data source so the form starts fresh for the next
                // entry.
                for (int i = 0; i < userDataSourcesCount; i++)
                {
                    userDataSource.Item(i).Value = "";
                }
                // Releases the COM wrapper of the collection once the loop no longer needs it.
                Memory.ReleaseComObject(userDataSource);
                try
                {
                    (tempUdo as API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    ((API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
                    // The form is unfrozen here on success and again in the catch block on
                    // failure.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    // An error in the post-add work is only reported. The add itself has already
                    // happened, so it is not cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the form by its UID and keeps it in tempForm, then validates the form's current
        /// data just as the before-add path does.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTime) as  API.Documents.DownTime.IDownTime;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// Completes an update using the tempUdo and tempForm values that OnFormDataUpdateBefore
        /// stored.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The empty catch lets the handler continue if adding the "Load" user data
                    // source fails, for example because an earlier update already created it.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }
                try
                {
                    (tempUdo as API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    ((API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
                    // The form is unfrozen on both the success path and the error path.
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
                    // Sets the "Load" flag to "1" only after the document has been reloaded into
                    // the form. Any failure here is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch { }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Freezes the form and builds a document from it, then cancels the delete when CanDelete
        /// returns false.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                API.Documents.DownTime.IDownTime document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTime) as API.Documents.DownTime.IDownTime;
                (document as API.Core.UIUDOBean).LoadFromForm(form);
                if (!document.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", document.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // An exception also cancels the delete, so a failed check never lets the record be
                // removed.
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Refreshes the form through LoadToFormAfterLoad each time a record is loaded. Errors are
        /// only reported, because a load cannot be cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                API.Documents.DownTime.IDownTime document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTime) as API.Documents.DownTime.IDownTime;
                (document as API.Core.UIUDOBean).LoadFromForm(form);
                (document as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // A newly loaded record is set to OK mode so it does not appear edited. View mode
                // is left as it is so the form stays read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
