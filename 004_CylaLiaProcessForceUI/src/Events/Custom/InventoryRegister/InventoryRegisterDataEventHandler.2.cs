/*
 * Checks and refreshes an Inventory Register form around the data events for add, update, delete
 * and load. Each before-handler builds a new register document from the factory and fills it from
 * the form. If the document's check fails or throws, the handler shows a status-bar message, logs
 * the error and calls SetBubbleEvent(false). Update is split across two events: the before-handler
 * stores the document and form in fields, and the after-handler reuses them to reload the form. So
 * the after-handler depends on the before-handler having run first. Freezing wraps most steps so
 * the form is not redrawn until they finish.
 */
using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FormMessages;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using CylaLia.ProcessForce.UI.FormManagers;
using SAPbouiCOM;
using System;
using CylaLia.Core.Exceptions;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [EnableEvent("DORBEFEN_InvReg")]
    class InventoryRegisterDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read before the try block so that the finally block can always unfreeze
            // it, even when an exception is thrown.
            var Form = businessObjectInfo.CurrentForm;

            try
            {
                Form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
                udo.LoadFromForm(Form);
                // A false result means the document rejected the add; ErrorDescription holds the
                // reason shown to the user.
                if (!udo.LoadToFormBeforeAdd(Form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally { Form.Freeze(false); }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        /// <summary>
        /// These fields carry the state of the latest update from the before-handler to the
        /// after-handler. They are overwritten on each update, so they hold only the most recent
        /// form.
        /// </summary>
        IInventoryRegister tempUdo;
        Form tempForm;
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
                tempUdo.LoadFromForm(tempForm);
                // The reload in the after-handler uses this same document, so whatever
                // LoadFromForm and LoadToFormBeforeUpdate set here is what gets written back after
                // the update.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The empty catch lets this step fail without stopping the handler, for example
                // when an earlier update on the same form already added the "Load" source.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            try
            { 
                // The form is refreshed from the document stored in the before-handler, not from a
                // newly loaded one.
                tempUdo.LoadToForm(tempForm); 
                // The form is unfrozen on both the success and the failure path.
                tempForm.Freeze(false); 
            }
            catch (Exception ex) 
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // After the reload, "Load" is set to "1". A failure here is ignored, as with the
                // add above.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;
            try
            {

                Form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
                udo.LoadFromForm(Form);
                // The delete goes ahead only if CanDelete returns true; otherwise the event is
                // stopped and ErrorDescription is shown.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally { Form.Freeze(false); }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.Freeze(true);
                IInventoryRegister product = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
                product.LoadFromForm(Form);
                product.LoadToForm(Form);
                // A blocked register opens read-only in view mode. Any other status sets OK mode,
                // so the record that was just loaded is not marked as changed.
                if (product.U_Status == InventoryRegisterStatus.sbBlocked)
                {
                    Form.Mode = SAPbouiCOM.BoFormMode.fm_VIEW_MODE;
                }
                else
                {
                    Form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Form.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of this type are handled; events from all other forms are
            // passed over.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg";
        }
    }
}
