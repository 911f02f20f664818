/*
 * Validates and refreshes the inventory register form around its data events. Before an add,
 * update or delete, each handler builds a new inventory register document from the form's current
 * values and asks it to validate. If validation fails or anything throws, it shows a status bar
 * message and cancels the event with SetBubbleEvent(false). Update is split across two calls: the
 * before handler keeps the form and document in tempForm and tempUdo, and the after handler reuses
 * them. After a load, the form is repopulated and set to view mode when the register is closed.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    /// <summary>
    /// Registered for the same form type that HandleEvent checks, so only the inventory register
    /// form reaches these handlers.
    /// </summary>
    [EnableEvent("DORBEFEN_InvReg")]
    class InventoryRegisterDataEventHandler : ApplicationDataEvent
    {
        public InventoryRegisterDataEventHandler()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads its values, and
                // the finally block unfreezes it even when validation throws.
                form.Freeze(true);

                var pfdoc = Factory.UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.InventoryRegister) as IInventoryRegister;

                ((UIUDOBean)pfdoc).LoadFromForm(form);
                // A false result rejects the add, and ErrorDescription then holds the reason shown
                // to the user.
                if (!((UIUDOBean)pfdoc).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage(
                        "DORBEFEN_ProcessForceForm_AddError",
                        pfdoc.ErrorDescription);
                    // Passing false cancels the add, so the record is not saved.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage(
                    "DORBEFEN_ProcessForceForm_AddError",
                    e.Message);
                // The exception is logged and the add is then cancelled as well, so a failed
                // validation never lets the record through.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept in fields rather than locals because OnFormDataUpdateAfter needs
                // this form and document after the update completes.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.InventoryRegister) as IInventoryRegister;

                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage(
                        "DORBEFEN_ProcessForceForm_UpdateError",
                        tempUdo.ErrorDescription);
                    // Cancels the update when the document rejects the changed values.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage(
                   "DORBEFEN_ProcessForceForm_UpdateError",
                   e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }

        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any failure while adding the "Load" user data source is ignored, so the reload
                // below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }

            // Writes the document built in OnFormDataUpdateBefore back to the form. If that
            // handler did not run for this form, tempForm and tempUdo do not refer to it.
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);

                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                // There is no finally block here, so each branch unfreezes the form itself.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage(
                    "DORBEFEN_ProcessForceForm_UpdateError",
                    e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // "Load" is set only after the reload has been attempted, and a failure here is
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var pfdoc = Factory.UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.InventoryRegister) as IInventoryRegister;

                ((UIUDOBean)pfdoc).LoadFromForm(form);
                // CanDelete decides whether the delete may go ahead, and a false result blocks it
                // with the document's ErrorDescription.
                if (!pfdoc.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage(
                        "DORBEFEN_ProcessForceForm_DeleteError",
                        pfdoc.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage(
                    "DORBEFEN_ProcessForceForm_DeleteError",
                    e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The loaded values are read into the document and written straight back, so the
                // form shows them as the document holds them.
                var pfdoc = Factory.UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.InventoryRegister) as IInventoryRegister;
                ((UIUDOBean)pfdoc).LoadFromForm(form);
                ((UIUDOBean)pfdoc).LoadToForm(form);

                // A closed register opens in view mode so it cannot be edited. Any other status
                // leaves the form in OK mode.
                if (pfdoc.U_Status == API.Documents.InventoryRegister.InventoryRegisterStatus.Closed)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_VIEW_MODE;
                }
                else
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                // The load has already happened, so an error here is only reported and logged and
                // nothing is cancelled.
                StatusBarTools.DisplayErrorMessage(
                       "DORBEFEN_ProcessForceForm_LoadError",
                       e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Only forms of type DORBEFEN_InvReg are handled. Any other form type returns false and is
        /// ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg";
        }
    }
}
