/*
 * Handles SAP Business One form data events for downtime documents by running a downtime UDO
 * object against the form before add, update and delete, and after add, update and load. Add and
 * update work in pairs: the Before handler builds a new downtime object from the form and keeps
 * both in the shared fields tempForm and tempUdo, and the matching After handler reuses them to
 * run AfterUpdate and write the object back to the form. Delete and load use a local object and
 * keep no state. Failures are shown in the status bar and registered with ExceptionHandler. In
 * Before handlers, a failure also cancels the event through SetBubbleEvent(false).
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.DownTime;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    /// <summary>
    /// The handler receives data events only for forms of type DORBEFEN_DownTime.
    /// </summary>
    [EnableEvent("DORBEFEN_DownTime")]
    class DownTimeDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before a new downtime document is added. Cancelling the bubble event here stops the
        /// add, and the tempForm and tempUdo set here are what OnFormDataAddAfter reads.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                try {
                    tempForm = form;
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTime) as IDownTime;

                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);

                    // A false result means the object rejects the add, and its ErrorDescription
                    // becomes both the status bar text and the cancel reason.
                    if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form)) {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                    }
                }
                catch (Exception ex) {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false, ex.Message);
                }
                finally {
                    // Unfreezes the form in every case, including after a caught exception.
                    form.Freeze(false);

                }
            }
            catch (Exception ex) { throw; }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try {
                // Clears every user data source on the form once the add has gone through, so none
                // of them keeps a value from the document just added.
                int ColCount = businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count;
                var UDC = businessObjectInfo.CurrentForm.DataSources.UserDataSources;
                for (int i = 0; i < ColCount; i++) {
                    UDC.Item(i).Value = "";
                }
                // Releases the COM wrapper of the collection once the loop no longer needs it.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UDC);
                // AfterUpdate receives whether the add succeeded, and the object then writes its
                // state back to the form stored by OnFormDataAddBefore. Errors here are only
                // reported, because the add has already happened and nothing can be cancelled.
                try {
                    (tempUdo as CylaLia.ProcessForce.API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex) {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);


                }
            }
            catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// Update counterpart of OnFormDataAddBefore. It looks the form up by its UID through the
        /// application connection and stores the form and a fresh object in tempForm and tempUdo
        /// for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try {
                try {
                    tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTime) as IDownTime;
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                    // If LoadToFormBeforeUpdate returns false, the update is cancelled with the
                    // object's ErrorDescription as the reason.
                    if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm)) {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false, tempUdo.ErrorDescription);

                    }
                }
                catch (Exception ex) {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false, ex.Message);


                }


            }
            catch (Exception ex) {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try {
                try {
                    // Adds a short-number user data source named Load. The empty catch swallows
                    // any error, such as the one from adding a Load source that already exists
                    // after an earlier update on this form.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);

                }
                catch (Exception) {


                }
                // Uses the object and form kept by OnFormDataUpdateBefore. Errors are reported but
                // do not stop the Load flag from being set below.
                try {
                    (tempUdo as CylaLia.ProcessForce.API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex) {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);


                }

                // Sets Load to "1" once the object has been written back. If the source is
                // missing, the lookup fails and the empty catch ignores it.
                try {
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception) {


                }
            }
            catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// Runs before a delete using a local object and no shared fields. When CanDelete is false
        /// the delete is cancelled, but unlike add and update no reason text is passed to
        /// SetBubbleEvent.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                try {
                    // Freezes the form while the object reads it, and the finally block always
                    // unfreezes it.
                    form.Freeze(true);
                    IDownTime o = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTime) as IDownTime;
                    (o as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    if (!o.CanDelete()) {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", o.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex) {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally {
                    form.Freeze(false);
                }
            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// After a document is loaded, the object reads the form and then adjusts it through
        /// LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                try {
                    form.Freeze(true);
                    IDownTime o = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTime) as IDownTime;
                    (o as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (o as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                    // Puts the form in OK mode after loading unless it is in view mode, so a
                    // read-only form stays read-only.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex) {
                    // Load errors are only reported, since a load that has already finished has no
                    // event left to cancel.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally {
                    form.Freeze(false);

                }
            }
            catch (Exception ex) { throw; }
        }
    }
}
