/*
 * Handles data events of the inventory register form. It checks adds, updates and deletes before
 * they run, and refreshes the form after loads and updates. Each handler builds an inventory
 * register document through the UDO factory, loads the form's values into it, and asks it to
 * validate or redisplay itself. A failed check shows a status bar error and sets the bubble event
 * to false, so the action does not go ahead. Update handling spans two calls that share the form
 * and document fields: the before handler fills them and the after handler reuses them.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [EnableEvent("DORBEFEN_InvReg")]
    partial class InventoryRegisterDataEventHandler : ApplicationDataEvent
    {
        public InventoryRegisterDataEventHandler()
        {
        }

        
        /// <summary>
        /// Validates a new document before it is saved. If LoadToFormBeforeAdd returns false, the
        /// add is vetoed and the document's own error text is shown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form repainting while values are read and written. The
                // finally block unfreezes it on every path, including exceptions.
                tempForm.Freeze(true);

                var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.U_InventoryRegister) as IInventoryRegister;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                // An unexpected exception is shown, registered and also cancels the add, so a
                // failure never lets the save proceed unchecked.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Assigns the shared fields rather than locals, because OnFormDataUpdateAfter
                // redisplays this same form and document.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.U_InventoryRegister) as IInventoryRegister;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Redisplays the document prepared during the update check. It reads the fields set in
        /// OnFormDataUpdateBefore, so it depends on that handler having run first for the same
        /// update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any failure from Add is swallowed, so an already existing "Load" source or
                // another error does not stop the reload below.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception) { }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen in both branches because this method has no finally block.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            try
            {
                // Set to "1" only after LoadToForm has been attempted. Errors here are ignored, as
                // with the Add above.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);

                var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.U_InventoryRegister) as IInventoryRegister;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // Deletion goes ahead only when CanDelete agrees; otherwise it is cancelled with
                // the document's error text.
                if (!tempUdo.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                // Reading the form into the document and writing it straight back makes the form
                // show the document's view of the loaded record.
                IInventoryRegister tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.U_InventoryRegister) as IInventoryRegister;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                // A register whose status is CostsCalculated opens read-only in view mode. Any
                // other status opens in OK mode, where it can still be changed.
                if (tempUdo.U_Status == InventoryRegisterStatus.CostsCalculated)
                {
                    tempForm.Mode = SAPbouiCOM.BoFormMode.fm_VIEW_MODE;
                }
                else
                {
                    tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Restricts this handler to forms whose extended type equals the id given in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg";
        }
    }
}
