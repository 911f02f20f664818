/*
 * Validates and reloads inventory register documents on forms of type "DORBEFEN_InvReg" around SAP
 * Business One add, update, delete and load data events. Each handler builds a fresh inventory
 * register through the UDO factory, fills it from the form with LoadFromForm, then runs a
 * document-side check or writes values back to the form. A failed check or an exception shows a
 * status-bar message, and in the before-events calls SetBubbleEvent(false) to cancel the
 * operation. Updates span two calls: OnFormDataUpdateBefore stores the form and document in the
 * tempForm and tempUdo fields, and OnFormDataUpdateAfter reuses them. Exceptions are logged
 * through ExceptionHandler rather than rethrown.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{

    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InvReg")]
    partial class InventoryRegisterDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public InventoryRegisterDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Runs before a new record is saved. The document is rebuilt from the form's current
        /// values, so the check sees what the user entered.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form thisForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while values are read and written. The finally
                // block unfreezes it on every path, including the early-exit and exception paths.
                thisForm.Freeze(true);
                IInventoryRegister inventoryRegister = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.InventoryRegister) as IInventoryRegister;
                (inventoryRegister as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(thisForm);
                // LoadToFormBeforeAdd returns false when the document rejects the add. Its reason
                // is then read from ErrorDescription and shown to the user.
                if (!(inventoryRegister as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(thisForm))
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { inventoryRegister.ErrorDescription });
                    // Clearing the bubble flag cancels the add, so nothing is saved.
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { e.Message });
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
            finally
            {
                thisForm.Freeze(false);
            }

        }

        /// <summary>
        /// Nothing is done after an add completes.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        /// <summary>
        /// Unlike the add and delete handlers, this one does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These fields carry state to OnFormDataUpdateAfter. That handler relies on this
                // one having run first for the same form; otherwise it works on whatever the
                // fields last held.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.InventoryRegister) as CylaLia.ProcessForce.API.Documents.InventoryRegister.IInventoryRegister;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    // ErrorDescription is read through the IUDOBean interface rather than
                    // IInventoryRegister.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ((CylaLia.ProcessForce.API.Core.IUDOBean)tempUdo).ErrorDescription });
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { e.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any exception from Add is swallowed, so the steps below still run whether or
                    // not the source could be added.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }
                try
                {
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                    // Unfreezing happens on both the success and the error path of LoadToForm.
                    tempForm.Freeze(false);
                }
                catch (Exception e)
                {
                    // The error is shown, but there is no cancel, because the update has already
                    // been saved.
                    tempForm.Freeze(false);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { e.Message });
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                try
                {
                    // The value is set only after LoadToForm has run, and failures here are
                    // ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {
                }

            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { e.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Runs before a record is deleted. CanDelete on the rebuilt document decides whether the
        /// delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form thisForm = businessObjectInfo.CurrentForm;
            try
            {
                thisForm.Freeze(true);
                IInventoryRegister inventoryRegister = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.InventoryRegister) as IInventoryRegister;
                (inventoryRegister as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(thisForm);
                if (!inventoryRegister.CanDelete())
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { inventoryRegister.ErrorDescription });
                    // Cancels the delete, so the record stays.
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { e.Message });
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
            finally
            {
                thisForm.Freeze(false);
            }
        }

        /// <summary>
        /// Runs after a record is loaded into the form. It pushes the document's values back to the
        /// form and then picks the form mode from the status.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form thisForm = businessObjectInfo.CurrentForm;
            try
            {
                thisForm.Freeze(true);
                CylaLia.ProcessForce.API.Documents.InventoryRegister.IInventoryRegister inventoryRegister = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.InventoryRegister) as CylaLia.ProcessForce.API.Documents.InventoryRegister.IInventoryRegister;
                (inventoryRegister as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(thisForm);
                (inventoryRegister as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(thisForm);
                // A Posted register opens in view mode, which the user cannot edit. Any other
                // status opens in OK mode.
                if (inventoryRegister.U_Status == CylaLia.ProcessForce.API.Documents.InventoryRegister.InventoryRegisterStatus.Posted)
                {
                    thisForm.Mode = BoFormMode.fm_VIEW_MODE;
                }
                else
                {
                    thisForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                // A load error is only reported; the form keeps whatever mode it had.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { e.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                thisForm.Freeze(false);
            }
        }

        /// <summary>
        /// Only forms of type "DORBEFEN_InvReg" are handled, which matches the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // String == in C# is ordinal and case-sensitive, so a form type differing only in
            // letter case is not handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg";
        }
    }
}
