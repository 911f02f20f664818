/*
 * Handles the data events of forms whose FormTypeEx is "DORBEFEN_InvReg", building an inventory
 * register document from the form in each handler. Before add, update and delete it runs the
 * document's check and cancels the action with SetBubbleEvent(false) when the check fails or
 * throws, showing the error on the status bar. After load it refreshes the form from the document
 * and picks the form mode from its status. Update is split over two calls: the before-handler
 * stores the form and document in fields that the after-handler reuses, so the after-handler
 * relies on the before-handler having run for the same form. After an update it also sets a "Load"
 * user data source to 1, which the item event handler reads before a matrix load.
 */
using CylaLia.Core.DataBinding;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using CylaLia.ProcessForce.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [EnableEvent("DORBEFEN_InvReg")]
    partial class InventoryRegisterDataEventHandler : ApplicationDataEvent
    {
        #region Public Methods

        public InventoryRegisterDataEventHandler()
            : base()
        {
        }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Taken outside the try so the finally block can unfreeze the form even when the
            // factory or loading throws.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInventoryRegister udoBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
                (udoBean as UIUDOBean).LoadFromForm(form);
                // A false result from LoadToFormBeforeAdd means the document rejected the add, and
                // its ErrorDescription holds the reason shown to the user.
                if (!(udoBean as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udoBean.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception error)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", error.Message);
                // An exception is logged as well as shown, and it cancels the add just like a
                // failed check.
                ExceptionHandler.RegisterError(error.Message, true, error);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// These fields carry the form and document from OnFormDataUpdateBefore to
        /// OnFormDataUpdateAfter.
        /// </summary>
        IInventoryRegister tempUdo;
        Form tempForm;

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception error)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", error.Message);
                ExceptionHandler.RegisterError(error.Message, true, error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The empty catch ignores a failure to add the source, for example when an earlier
                // update already added it, so the reload and the value set below still run.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            // Writes the document captured before the update back into the form.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // No finally block here, so the form is unfrozen on both the success and the error
                // path.
                tempForm.Freeze(false);
            }
            catch (Exception error)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", error.Message);
                ExceptionHandler.RegisterError(error.Message, true, error);
            }

            try
            {
                // A value of 1 makes InventoryRegisterEventHandler.OnMatrixLoadBefore cancel the
                // next matrix load on this form and count the value down to 0.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }

        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInventoryRegister udoBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
                (udoBean as UIUDOBean).LoadFromForm(form);
                // Deletion depends only on CanDelete; on false the delete is cancelled and
                // ErrorDescription is shown.
                if (!udoBean.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udoBean.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception error)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", error.Message);
                ExceptionHandler.RegisterError(error.Message, true, error);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInventoryRegister udoBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
                (udoBean as UIUDOBean).LoadFromForm(form);
                (udoBean as UIUDOBean).LoadToForm(form);
                // A Closed register opens in view mode; any other status opens in OK mode.
                if (udoBean.U_Status == InventoryRegisterStatus.Closed)
                {
                    form.Mode = BoFormMode.fm_VIEW_MODE;
                }
                else
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception error)
            {
                // Load errors are shown and logged, but the event is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", error.Message);
                ExceptionHandler.RegisterError(error.Message, true, error);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion Public Methods

        #region Public Methods

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to the inventory register form type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg";
        }

        #endregion Public Methods
    }
}
