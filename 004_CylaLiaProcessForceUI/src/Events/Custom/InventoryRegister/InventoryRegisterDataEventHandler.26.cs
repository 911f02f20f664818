/*
 * Handles data events of the inventory register form. Before add, update and delete, each handler
 * builds an inventory register document through UdoFactoryClass and fills it from the form with
 * LoadFromForm. If the document's check fails, the handler vetoes the operation. After load or
 * update, the document is written back onto the form. Errors go to the status bar and to
 * ExceptionHandler. The update pair shares state: OnFormDataUpdateBefore stores the form and
 * document in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so it relies on the
 * before-handler having run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [EnableEvent("DORBEFEN_InvReg")]
    internal partial class InventoryRegisterDataEventHandler : ApplicationDataEvent
    {
        public InventoryRegisterDataEventHandler() : base()
        {
        }
        /// <summary>
        /// Freezing stops the form from redrawing while the document reads it. The finally block
        /// unfreezes the form even when document creation or validation throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                var tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.InventoryRegister) as CylaLia.ProcessForce.API.Documents.InventoryRegister.IInventoryRegister;
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);
                // LoadToFormBeforeAdd returns false when the document rejects the add. Its
                // ErrorDescription is shown and the bubble flag is cleared, so the add does not go
                // ahead.
                if (!((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception exc)
            {
                // Any exception also cancels the add, so a failure while reading the form cannot
                // let an unchecked record be saved.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }
        /// <summary>
        /// Unlike add and delete, this handler neither freezes the form nor uses locals. The form
        /// and document go into tempForm and tempUdo so that OnFormDataUpdateAfter can write the
        /// same document back onto the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.InventoryRegister) as CylaLia.ProcessForce.API.Documents.InventoryRegister.IInventoryRegister;
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);
                if (!((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Any error from adding the Load user data source is ignored, so the value below is
            // set whether the source was just created or already existed.
            try { tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1); } catch { }
            try
            {
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
                // The form is unfrozen on both the success and the failure path because this
                // method has no finally block.
                tempForm.Freeze(false);
            }
            catch (System.Exception exc)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            // The Load flag is set to 1 after the reload attempt, whether LoadToForm succeeded or
            // threw.
            try { tempForm.DataSources.UserDataSources.Item("Load").Value = "1"; } catch { }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.InventoryRegister) as CylaLia.ProcessForce.API.Documents.InventoryRegister.IInventoryRegister;
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);
                // CanDelete decides whether the register may be removed. A false result vetoes the
                // delete and shows the document's error text.
                if (!tempUdo.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }

            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.InventoryRegister) as CylaLia.ProcessForce.API.Documents.InventoryRegister.IInventoryRegister;
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);

                // A register in Close status opens read-only in view mode. Any other status leaves
                // it editable in OK mode.
                if (tempUdo.U_Status == CylaLia.ProcessForce.API.Documents.InventoryRegister.InventoryRegisterStatus.Close)
                {
                    tempForm.Mode = BoFormMode.fm_VIEW_MODE;
                }
                else
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception exc)
            {
                // Load errors are only reported and the event is not cancelled. If the exception
                // came before the mode switch, the form keeps its previous mode.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);

            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Only events from forms whose FormTypeEx is DORBEFEN_InvReg reach the handlers above, the
        /// same type named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg");
        }
    }
}
