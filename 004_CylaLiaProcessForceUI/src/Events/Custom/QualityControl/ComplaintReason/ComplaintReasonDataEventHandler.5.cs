/*
 * Handles the add, update, delete and load data events of the "DORBEFEN_ComplaintRsn" form by
 * copying the form's values into a complaint-reason bean from UdoFactoryClass and letting the bean
 * check and adjust the form. A before-event that fails, or throws, sets the bubble event to false
 * with a translated error, which stops the action, and registers any exception with
 * ExceptionHandler. Update spans two events that share the form and bean through class fields, so
 * OnFormDataUpdateAfter depends on OnFormDataUpdateBefore having run for the same update. Every
 * handler releases the COM objects it fetches.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;
using System;

using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReason;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintReason {
    [EnableEvent("DORBEFEN_ComplaintRsn")]
    internal partial class ComplaintReasonDataEventHandler : ApplicationDataEvent {

        public ComplaintReasonDataEventHandler() : base() {
        }

        /// <summary>
        /// Builds a new bean from the form's values and runs LoadToFormBeforeAdd; a false result
        /// cancels the add and shows the bean's ErrorDescription inside the translated AddError
        /// message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo) {
            var tempForm = businessObjectInfo.CurrentForm;
            try {
                // Freezing stops redraws while the bean reads and writes the form; the finally
                // block unfreezes and releases the form even when an exception is thrown.
                tempForm.Freeze(true);

                IComplaintReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm)) {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            } catch (Exception ex) {
                // Exceptions cancel the add just as a failed check does, and are also registered
                // with their original exception.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            } finally {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Runs once the add has gone through: enables the "CustCbx", "SuppCbx" and "IntCbx" items
        /// again and empties the "CrsGNmDs" and "CrsGTCDs" user data sources. There is no catch, so
        /// an error leaves the method once the finally block has run.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) {
            var tempForm = businessObjectInfo.CurrentForm;

            // Each COM wrapper in the chain gets its own variable so the finally block can release
            // it.
            var tempItems = tempForm.Items;
            var tempCustomerItem = tempItems.Item("CustCbx");
            var tempSupplierItem = tempItems.Item("SuppCbx");
            var tempInternalItem = tempItems.Item("IntCbx");

            var tempDataSources = tempForm.DataSources;
            var tempUserDataSources = tempDataSources.UserDataSources;
            var tempCrsNWUSD = tempUserDataSources.Item("CrsGNmDs");
            var tempCrsTCUSD = tempUserDataSources.Item("CrsGTCDs");
            try {
                tempForm.Freeze(true);

                tempCustomerItem.Enabled = true;
                tempSupplierItem.Enabled = true;
                tempInternalItem.Enabled = true;

                // ValueEx is set to an empty string, which clears both user data sources.
                tempCrsNWUSD.ValueEx = "";
                tempCrsTCUSD.ValueEx = "";
            } finally {
                tempForm.Freeze(false);
                // Objects are released in reverse order of fetching, so each child goes before its
                // parent.
                Memory.ReleaseComObject(tempCrsTCUSD);
                Memory.ReleaseComObject(tempCrsNWUSD);
                Memory.ReleaseComObject(tempUserDataSources);
                Memory.ReleaseComObject(tempDataSources);
                Memory.ReleaseComObject(tempInternalItem);
                Memory.ReleaseComObject(tempSupplierItem);
                Memory.ReleaseComObject(tempCustomerItem);
                Memory.ReleaseComObject(tempItems);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Loads the bean from the form and runs LoadToFormBeforeUpdate; on a false result or an
        /// exception the update is cancelled with a translated UpdateError message.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo) {
            try {
                // Kept in class fields rather than locals so OnFormDataUpdateAfter can reuse the
                // same form and bean; for the same reason the form is released here only when the
                // update is cancelled.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm)) {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            } catch (Exception ex) {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Writes the bean kept from OnFormDataUpdateBefore back into the form. Errors appear on
        /// the status bar and are registered but do not cancel the update, and the finally block
        /// releases the shared form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo) {
            try {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);

            } catch (Exception ex) {
                // Freeze(false) is called in both the try and the catch, so the form is unfrozen
                // whether or not LoadToForm throws.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            } finally {
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Cancels the delete when the bean's CanDelete returns false; otherwise it empties the
        /// "CrsGNmDs" and "CrsGTCDs" user data sources and lets the delete go on.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo) {
            var tempForm = businessObjectInfo.CurrentForm;
            try {
                tempForm.Freeze(true);

                IComplaintReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!tempUdo.CanDelete()) {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                } else {
                    // These data-source wrappers are fetched only on the allowed path, and the
                    // inner finally releases them there.
                    var tempDataSources = tempForm.DataSources;
                    var tempUserDataSources = tempDataSources.UserDataSources;
                    var tempCrsNWUSD = tempUserDataSources.Item("CrsGNmDs");
                    var tempCrsTCUSD = tempUserDataSources.Item("CrsGTCDs");
                    try {
                        tempCrsNWUSD.ValueEx = "";
                        tempCrsTCUSD.ValueEx = "";
                    } finally {
                        Memory.ReleaseComObject(tempCrsTCUSD);
                        Memory.ReleaseComObject(tempCrsNWUSD);
                        Memory.ReleaseComObject(tempUserDataSources);
                        Memory.ReleaseComObject(tempDataSources);
                    }
                }
            } catch (Exception ex) {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            } finally {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Runs the bean's LoadToFormAfterLoad on the freshly loaded record; errors go to the
        /// status bar, since this event has nothing left to cancel.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo) {
            var tempForm = businessObjectInfo.CurrentForm;
            try {
                tempForm.Freeze(true);

                IComplaintReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);

                // Any mode other than view mode is set to OK mode after loading, so a form in view
                // mode stays in view mode.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE) {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            } catch (Exception ex) {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            } finally {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }


        /// <summary>
        /// Only events whose FormTypeEx exactly equals "DORBEFEN_ComplaintRsn" are handled by this
        /// class; all other forms return false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintRsn";
        }
    }
}
