/*
 * Handles SAP Business One data events for the form whose type is "DORBEFEN_InvReg", the only form
 * HandleEvent accepts. Before add, update and delete it builds a fresh inventory register document
 * from the form's current values and runs that stage's check. A failed check or an exception shows
 * a status bar error and calls SetBubbleEvent(false) to cancel the action. The update pair shares
 * state: OnFormDataUpdateBefore stores the form and document in the class-level tempForm and
 * tempUdo, and OnFormDataUpdateAfter writes that same document back to the form.
 */
using System;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [EnableEvent("DORBEFEN_InvReg")]
    partial class InventoryRegisterDataEventHandler : ApplicationDataEvent
    {
        public InventoryRegisterDataEventHandler()
        {
        }

        /// <summary>
        /// The form stays frozen while the document is read and checked; the early return still
        /// runs the finally block, so the form is unfrozen on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);

                IInventoryRegister tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
                ((tempUdo as UIUDOBean)).LoadFromForm(tempForm);
                // LoadToFormBeforeAdd returns false when the add must not go ahead, and the
                // document's ErrorDescription then fills the status bar message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message,true, ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These assignments go to the class-level fields, not locals, because
                // OnFormDataUpdateAfter reads tempForm and tempUdo after the update is saved.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message,true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Errors from this Add are swallowed, for example when an earlier update already
                // created the "Load" source, so the reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Sets the "Load" flag only after the reload has been tried, and ignores any
                // failure.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);

                IInventoryRegister tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // Deletion is decided only by the document's CanDelete. When it refuses, the event
                // is cancelled and its ErrorDescription is shown.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false);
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
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);
                // Reads the loaded record into a document, then writes it back so the form shows
                // the document's view of the data.
                IInventoryRegister tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                // A Committed register opens in view mode, so it cannot be edited. Every other
                // status opens in OK mode.
                if(tempUdo.U_Status == InventoryRegisterStatus.Committed)
                {
                    tempForm.Mode = BoFormMode.fm_VIEW_MODE;
                }
                else
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The match is exact and case-sensitive, so only forms of this type reach the handlers
            // above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg";
        }
    }
}
