/*
 * Handles data events for forms of type DORBEFEN_InvReg by building an inventory register object
 * from the form on each event, then using it to validate, reload or set the form mode. Add, update
 * and delete are checked in the before-phase, where a failed check shows a status-bar message and
 * calls SetBubbleEvent(false) to cancel the operation. Update spans two calls:
 * OnFormDataUpdateBefore stores the form and object in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them. The after-event therefore depends on the before-event having
 * run for the same form. HandleEvent decides which events these handlers accept.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [EnableEvent("DORBEFEN_InvReg")]
    internal partial class InventoryRegisterDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Freezes the form while a fresh object is filled from its fields and LoadToFormBeforeAdd
        /// runs. A false result cancels the add and shows the object's ErrorDescription. Any
        /// exception also cancels the add and is registered, and the finally block unfreezes the
        /// form on every path so it is never left frozen.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var formToModify = businessObjectInfo.CurrentForm;
                try
                {
                    formToModify.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoInventoryRegister) as IInventoryRegister;
                    (udo as UIUDOBean).LoadFromForm(formToModify);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(formToModify))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    formToModify.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing is done after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Unlike add, the form and object go into the shared tempForm and tempUdo fields instead
        /// of locals, because OnFormDataUpdateAfter reloads the form from this same object. The
        /// form is not frozen here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoInventoryRegister) as IInventoryRegister;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result from LoadToFormBeforeUpdate blocks the update and shows the
                // object's error text. An exception is registered and blocks it the same way.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // A user data source named Load is added before the reload. Any exception from
                    // the add is ignored so that the reload below still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (System.Exception)
                {
                }
                // Writes the object captured in OnFormDataUpdateBefore back to the form.
                // Freeze(false) is called on both the success and the failure path. A failure is
                // reported and registered, but it cancels nothing, since the update has already
                // happened.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (System.Exception ee)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ee.Message);
                    ExceptionHandler.RegisterError(ee.Message, true, ee);
                }

                // Sets Load to 1 once the reload has been attempted, again ignoring any failure.
                try
                {
                    (tempForm.DataSources.UserDataSources.Item("Load")).Value = "1";
                }
                catch (System.Exception)
                {
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Follows the same freeze, load and unfreeze pattern as the add check, but asks CanDelete
        /// instead. A false result or an exception cancels the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var formToModify = businessObjectInfo.CurrentForm;
                try
                {
                    formToModify.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoInventoryRegister) as IInventoryRegister;
                    (udo as UIUDOBean).LoadFromForm(formToModify);
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    formToModify.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the form is refilled from the object and its mode is set from
        /// U_Status. A closed register opens in view mode and any other status in OK mode. Errors
        /// are only shown and registered, since loading has already happened.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var formToModify = businessObjectInfo.CurrentForm;
                try
                {
                    formToModify.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoInventoryRegister) as IInventoryRegister;
                    (udo as UIUDOBean).LoadFromForm(formToModify);
                    (udo as UIUDOBean).LoadToForm(formToModify);
                    if (udo.U_Status == InventoryRegisterStatus.IsClosed)
                    {
                        formToModify.Mode = SAPbouiCOM.BoFormMode.fm_VIEW_MODE;
                    }
                    else
                    {
                        formToModify.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    formToModify.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when the event's FormTypeEx equals DORBEFEN_InvReg, the same form type
        /// named in the EnableEvent attribute. Any other form type yields false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return (businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg");
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
