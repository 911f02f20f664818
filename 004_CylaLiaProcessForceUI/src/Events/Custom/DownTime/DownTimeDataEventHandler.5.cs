/*
 * Handles the form data events of the down time document. Each Before event builds a new document
 * through the UDO factory and reads the form into it. The document then checks or adjusts the
 * form, and the event is cancelled through SetBubbleEvent when that check fails. Add and update
 * share state: the Before handler stores the document in tempUdo, and the matching After handler
 * reuses it to run AfterUpdate with the action's success flag and reload the form. Delete and load
 * work on a local document and keep no state. Failures are shown on the status bar and registered
 * with ExceptionHandler.
 */
using PostSharp.Patterns.Diagnostics;
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.DownTime;
using SAPbobsCOM;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    /// <summary>
    /// Registers this handler for data events of the DORBEFEN_DownTime object; tempUdo and tempForm
    /// carry state from a Before event to its matching After event.
    /// </summary>
    [EnableEvent("DORBEFEN_DownTime")]
    class DownTimeDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Builds the document from the current form and keeps it in tempUdo for
        /// OnFormDataAddAfter. When LoadToFormBeforeAdd returns false, the add is stopped with the
        /// document's error description.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The factory result is cast with as, so an object that is not an IDownTime
                // becomes null and the following call throws into the catch below.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoDownTime) as IDownTime;
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // The form is unfrozen on every path: after passing validation, after failing it,
                // and after an exception.
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Relies on tempUdo from OnFormDataAddBefore; tempForm is set here to the event's
        /// current form before the record is reloaded into it.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The count is read once before the loop. When ActionSuccess is true, every user
                // data source is set to an empty string; with three sources, indices 0, 1 and 2
                // are cleared. A failed add leaves the values as entered.
                int count = businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count;

                SAPbouiCOM.UserDataSources udss = businessObjectInfo.CurrentForm.DataSources.UserDataSources;

                if (businessObjectInfo.ActionSuccess)
                {
                    for (int i = 0; i < count; i++)
                    {
                        udss.Item(i).Value = "";
                    }
                }

                // Only the collection wrapper is released. The form is still read through
                // businessObjectInfo afterwards.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udss);

                tempForm = businessObjectInfo.CurrentForm;

                // Errors from AfterUpdate or the reload are reported here and not passed to the
                // outer handler. The form is unfrozen on both the success and error paths.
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
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// The form is looked up by FormUID in the application's forms collection and stored in
        /// tempForm before the document is built. OnFormDataUpdateAfter therefore reloads into this
        /// same form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoDownTime) as IDownTime;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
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
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds a one-character short number user data source named Load. Any error
                    // from this add is ignored, so the reload below still runs.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception exx) { }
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
                    // Load is set to 1 only after the document has been reloaded into the form. An
                    // error from this step is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception exx) { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Builds a separate local document and cancels the delete when CanDelete returns false.
        /// Nothing is stored in tempUdo or tempForm.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form formi = businessObjectInfo.CurrentForm;
            IDownTime docDownTime;
            try
            {
                formi.Freeze(true);
                docDownTime = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoDownTime) as IDownTime;
                (docDownTime as UIUDOBean).LoadFromForm(formi);
                if (!docDownTime.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", docDownTime.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                formi.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form formi = businessObjectInfo.CurrentForm;
            try
            {
                formi.Freeze(true);

                IDownTime docDownTime = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoDownTime) as IDownTime;
                (docDownTime as UIUDOBean).LoadFromForm(formi);
                (docDownTime as UIUDOBean).LoadToFormAfterLoad(formi);    

                // After a load, a form that is not in view mode is put into OK mode. A form in
                // view mode keeps its mode.
                if (formi.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    formi.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors are reported and registered, but the event is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                formi.Freeze(false);
            }
        }
    }
}
