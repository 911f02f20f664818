/*
 * Runs checks and form refreshes for the add, update, delete and load data events of
 * "DORBEFEN_InvReg" forms. Each handler asks UdoFactoryClass for an inventory register document,
 * fills it from the form with LoadFromForm and then either validates it or writes it back. A
 * failed check or an exception in a before-event calls SetBubbleEvent(false), which vetoes the
 * action, and shows a status bar message. The update-before handler stores the form and document
 * in tempForm and tempUdo, and the update-after handler reads them back, so it relies on the
 * before handler having run for the same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ReceiptFromProduction;
using System;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [EnableEvent("DORBEFEN_InvReg")]
    partial class InventoryRegisterDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public InventoryRegisterDataEventHandler() : base() { }

        /// <summary>
        /// The document decides through LoadToFormBeforeAdd. A false result or any exception vetoes
        /// the add and shows the "_AddError" message with the document's ErrorDescription or the
        /// exception text.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    currentForm.Freeze(true);
                    // If the factory returns something that is not an IInventoryRegister, the `as`
                    // yields null, the next call throws, and the catch turns that into a vetoed
                    // add.
                    IInventoryRegister inventoryRegisterDocument = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
                    ((UIUDOBean)inventoryRegisterDocument).LoadFromForm(currentForm);
                    if (!((UIUDOBean)inventoryRegisterDocument).LoadToFormBeforeAdd(currentForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", inventoryRegisterDocument.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    // Runs on success, on veto and on exception, so the Freeze(true) above is
                    // always undone.
                    currentForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Only errors outside the inner try reach this point, such as reading CurrentForm,
                // and they go to the caller unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// The form and document are kept in fields rather than locals because
        /// OnFormDataUpdateAfter reloads this same document into the form. Unlike add and delete,
        /// this handler does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            
        }

        /// <summary>
        /// After an update, the document held in tempUdo is written back into tempForm. Then the
        /// user data source "Load" is set to "1". Errors are only displayed and registered; this
        /// handler never calls SetBubbleEvent.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The empty catch swallows any failure of Add, for example when "Load" already
                    // exists from an earlier update of the same form. The value can still be set
                    // further down.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }
                
                try
                {
                    ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                    // Freeze(false) is called in both the success path and the catch path, so the
                    // form ends unfrozen whichever way LoadToForm goes.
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
                    // The flag is written only after LoadToForm has been attempted. A failure
                    // here, such as the data source being missing, is silently ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Delete is vetoed when CanDelete returns false or anything throws. The document's
        /// ErrorDescription or the exception text is shown with the "_DeleteError" message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    currentForm.Freeze(true);
                    IInventoryRegister inventoryRegisterDocument = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
                    ((UIUDOBean)inventoryRegisterDocument).LoadFromForm(currentForm);
                    if (!inventoryRegisterDocument.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", inventoryRegisterDocument.ErrorDescription);
                        SetBubbleEvent(false);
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
                    currentForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        
        /// <summary>
        /// After a load, the form's contents make a round trip through the document (LoadFromForm,
        /// then LoadToForm), and the form mode is chosen from U_Status. Errors are reported but
        /// nothing is vetoed.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    currentForm.Freeze(true);
                    IInventoryRegister iRDocument = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
                    ((UIUDOBean)iRDocument).LoadFromForm(currentForm);
                    ((UIUDOBean)iRDocument).LoadToForm(currentForm);

                    // A status of isrClosed puts the form in fm_VIEW_MODE; any other status gives
                    // fm_OK_MODE.
                    if (iRDocument.U_Status == InventoryRegisterStatus.isrClosed)
                    {
                        currentForm.Mode = SAPbouiCOM.BoFormMode.fm_VIEW_MODE;
                    }
                    else
                    {
                        currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Events are handled only for forms of type "DORBEFEN_InvReg". All other forms fall
                // through untouched.
                bool shouldBubbleEvent = businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg";
                    
                // The string == comparison is ordinal and case-sensitive. "DORBEFEN_InvReg"
                // returns true, while "dorbefen_invreg" or an empty FormTypeEx returns false.
                return shouldBubbleEvent;

            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
