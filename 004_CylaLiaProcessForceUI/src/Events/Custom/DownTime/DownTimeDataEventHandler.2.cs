/*
 * Handles the form data events for the down-time document: each handler builds a fresh down-time
 * document object from the form and either validates the data or pushes values back to the form.
 * The add and update "before" handlers store the form and document in the shared fields tempForm
 * and tempUdo. The matching "after" handlers read those fields, so each "after" event relies on
 * its "before" event having run first. Validation failures and exceptions in the "before" handlers
 * cancel the event through SetBubbleEvent(false), and errors are shown on the status bar and
 * logged.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.DownTime;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using nf = CylaLia.Core.UI.Tools.StatusBarTools;
using cc = CylaLia.Core.DI.Tools.Memory;
using cf = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;
using mf = CylaLia.Core.Connection.ConnectionHolder;
namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime {
    [EnableEvent("DORBEFEN_DownTime")]
    class DownTimeDataEventHandler : ApplicationDataEvent {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo) {
            Form hf = businessObjectInfo.CurrentForm;
            // Stored so OnFormDataAddAfter can finish work on, reload and unfreeze this same form.
            tempForm = hf;


            try {
                // Kept in the shared field because OnFormDataAddAfter calls AfterUpdate and
                // LoadToForm on this same instance.
                tempUdo = cf.CreateDocument(string.Empty, ObjectTypes.udoDownTime) as IDownTime;

                (tempUdo as UIUDOBean).LoadFromForm(hf, true);

                // A false result cancels the add and passes the document's ErrorDescription to
                // SetBubbleEvent as the reason.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(hf)) {
                    nf.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false, tempUdo.ErrorDescription);
                }

            } catch (System.Exception ex) {
                nf.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, logAsError: true, exception: ex);
                // Exceptions also cancel the add, after being shown and logged.
                SetBubbleEvent(false, ex.Message);
            } finally {
                // Runs in finally so the form is unfrozen whether validation passed, failed or
                // threw.
                hf.Freeze(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) {
            int items;
            UserDataSources ds;
            // Clears every user data source after an add; with three sources, items 0, 1 and 2 are
            // each set to "". The collection's COM reference is then released.
            items = businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count;
            ds = businessObjectInfo.CurrentForm.DataSources.UserDataSources;
            for (int i = 0; i < items; i++) {
                ds.Item(i).Value = "";
            }
            cc.ReleaseComObject(ds);
            // ActionSuccess tells AfterUpdate whether the add went through. The form is then
            // reloaded from the document kept by OnFormDataAddBefore.
            try {
                (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            } catch (System.Exception ex) {
                // There is no finally here, so the catch unfreezes the form itself.
                tempForm.Freeze(false);
                nf.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, logAsError: true, exception: ex);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo) {


            try {
                // Unlike the add handler, the form is looked up by FormUID. It is kept for
                // OnFormDataUpdateAfter.
                tempForm = mf.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = cf.CreateDocument(string.Empty, ObjectTypes.udoDownTime) as IDownTime;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result cancels the update with the document's error description.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm)) {
                    nf.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            } catch (System.Exception ex) {
                nf.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, logAsError: true, exception: ex);
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo) {

            try {
                // Adds a one-character short-number user data source named "Load"; any error from
                // Add is ignored.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            } catch (System.Exception) {
                //no action required;
            }
            // Uses the document and form stored by OnFormDataUpdateBefore, with the same
            // finish-and-reload sequence as after an add.
            try {
                (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            } catch (System.Exception ex) {
                tempForm.Freeze(false);
                nf.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, logAsError: true, exception: ex);
            }
            try {
                // Marks "Load" as "1" after the reload; a failure here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            } catch (System.Exception) {
                //no action required;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo) {
            Form hf = businessObjectInfo.CurrentForm;

            try {
                hf.Freeze(true);
                IDownTime udo = cf.CreateDocument(string.Empty, ObjectTypes.udoDownTime) as IDownTime;
                (udo as UIUDOBean).LoadFromForm(hf);

                // If CanDelete returns false, the delete is cancelled. Unlike add and update, no
                // reason is passed to SetBubbleEvent.
                if (!udo.CanDelete()) {
                    nf.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            } catch (System.Exception ex) {
                nf.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, logAsError: true, exception: ex);
                SetBubbleEvent(false);
            } finally {
                hf.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo) {
            Form hf = businessObjectInfo.CurrentForm;

            try {
                hf.Freeze(true);
                // Uses a local document instead of the shared fields, since nothing later in this
                // handler set reads it.
                IDownTime udo = cf.CreateDocument(string.Empty, ObjectTypes.udoDownTime) as IDownTime;
                (udo as UIUDOBean).LoadFromForm(hf);
                (udo as UIUDOBean).LoadToFormAfterLoad(hf);
                // Forms in view mode keep that mode; any other form is set to OK mode after
                // loading.
                if (hf.Mode != BoFormMode.fm_VIEW_MODE)
                    hf.Mode = BoFormMode.fm_OK_MODE;

            } catch (System.Exception ex) {
                // Load errors are shown and logged, but the event is not cancelled.
                nf.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, logAsError: true, exception: ex);
            } finally {
                hf.Freeze(false);
            }
        }
    }
}
