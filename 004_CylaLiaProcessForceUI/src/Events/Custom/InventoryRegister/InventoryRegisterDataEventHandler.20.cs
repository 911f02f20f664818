/*
 * Checks and refreshes inventory register documents around the form's add, update, delete and load
 * data events. Each handler asks the factory for a new inventory register object and fills it from
 * the current form. Depending on the event, the object then validates and writes back to the form
 * before add or update, checks whether the document can be deleted, or reloads the form after
 * loading. A failed check or any exception shows a status-bar error and calls
 * SetBubbleEvent(false) to cancel the operation. Update runs in two steps: the before handler
 * stores the form and object in tempForm and tempUdo, and the after handler uses those stored
 * values.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister {
    [EnableEvent("DORBEFEN_InvReg")]
    partial class InventoryRegisterDataEventHandler : ApplicationDataEvent {
        public InventoryRegisterDataEventHandler() : base() { }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo) {
            var form = businessObjectInfo.CurrentForm;
            try {
                // Freezing pauses redrawing while the object reads and writes many fields; the
                // finally block unfreezes the form on every path, including early returns.
                form.Freeze(true);
                var UDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otInventoryRegister) as IInventoryRegister;
                (UDO as UIUDOBean).LoadFromForm(form);
                // A false result means validation failed, and the object's ErrorDescription holds
                // the reason shown to the user.
                if (!(UDO as UIUDOBean).LoadToFormBeforeAdd(form)) {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", UDO.ErrorDescription);
                    // Passing false cancels the add, so the record is not saved.
                    SetBubbleEvent(false);
                    return;
                }
            } catch (Exception Ex) {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                SetBubbleEvent(false);
                return;
            } finally {
                form.Freeze(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) {
            // No work is done after a successful add.
            return;
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo) {
            try {
                // These are kept in fields rather than locals because OnFormDataUpdateAfter reads
                // them after the update has finished.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otInventoryRegister) as IInventoryRegister;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm)) {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (tempUdo as IUDOBean).ErrorDescription);
                    // The update is cancelled, but the stored tempForm and tempUdo stay set.
                    SetBubbleEvent(false);
                }
            } catch (Exception Ex) {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo) {
            try {
                // Any exception here is ignored, for example when an earlier update on the same
                // form has already added the "Load" source, so the rest of the handler still runs.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            } catch (Exception) { }

            // The form is refreshed from the object stored by the before handler, and it is
            // unfrozen whether the refresh succeeds or fails.
            try {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            } catch (Exception Ex) {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }

            try {
                // The flag is set to "1" after the refresh; a failure here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            } catch (Exception) { }

        }
        /// <summary>
        /// Delete is cancelled when the object's CanDelete check fails.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo) {
            var form = businessObjectInfo.CurrentForm;
            try {
                form.Freeze(true);
                var UDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otInventoryRegister) as IInventoryRegister;
                (UDO as UIUDOBean).LoadFromForm(form);
                if (!(UDO as IUDOBean).CanDelete()) {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", UDO.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }

            } catch (Exception Ex) {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                SetBubbleEvent(false);
                return;
            } finally {
                form.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo) {
            var form = businessObjectInfo.CurrentForm;
            try {
                form.Freeze(true);
                var UDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otInventoryRegister) as IInventoryRegister;
                (UDO as UIUDOBean).LoadFromForm(form);
                (UDO as UIUDOBean).LoadToForm(form);
                // A Completed register opens in view mode so it cannot be edited; any other status
                // uses OK mode, which allows editing.
                if (UDO.U_Status == InventoryRegisterStatus.Completed) {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_VIEW_MODE;
                } else {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }

            } catch (Exception Ex) {
                // Load errors are only reported. The bubble event is not cancelled, so the form
                // stays loaded.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            } finally {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Only forms of type "DORBEFEN_InvReg" are passed to the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) { return businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg"; }
    }
}
