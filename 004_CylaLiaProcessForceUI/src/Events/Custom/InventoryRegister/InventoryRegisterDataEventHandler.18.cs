/*
 * Validates and refreshes Inventory Register forms around SAP Business One data events. Each
 * handler gets a new inventory register document from the factory, fills it from the form with
 * LoadFromForm, and then asks it to check the data or write it back. A false result or an
 * exception shows a status-bar error, and in the Before events it also cancels the action through
 * SetBubbleEvent(false). The update pair shares state: OnFormDataUpdateBefore stores the form and
 * document in class members, and OnFormDataUpdateAfter reuses them, so it relies on the Before
 * event having run first. HandleEvent limits all of this to forms whose FormTypeEx is
 * DORBEFEN_InvReg.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [EnableEvent("DORBEFEN_InvReg")]
    internal partial class InventoryRegisterDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing hides redraws while the document is loaded and checked, and the finally
                // block unfreezes the form even when the add is cancelled or throws.
                tempForm.Freeze(true);

                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoInventoryRegister) as IInventoryRegister;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // When LoadToFormBeforeAdd returns false, the add is cancelled and the document's
                // ErrorDescription becomes the status-bar message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    base.SetBubbleEvent(false);
                }

            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                base.SetBubbleEvent(false);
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
                // tempForm and tempUdo are class members, not locals, because
                // OnFormDataUpdateAfter reloads the form from this same document instance. This
                // handler does not freeze the form, unlike the add and delete handlers.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoInventoryRegister) as IInventoryRegister;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    base.SetBubbleEvent(false);
                }

            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                base.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any error from adding the Load data source is swallowed, so the reload below
                // still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }

            // Both the success path and the catch unfreeze the form. Errors here are only
            // reported, because the update has already been saved and cannot be cancelled.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }

            try
            {
                // Load is set to 1 only after LoadToForm has finished, and a failure here is
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);


                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoInventoryRegister) as IInventoryRegister;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // CanDelete, called on the document read from the form, decides the delete. A
                // false result cancels it and shows ErrorDescription.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    base.SetBubbleEvent(false);
                }

            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                base.SetBubbleEvent(false);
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

                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoInventoryRegister) as IInventoryRegister;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                // After the document is written back to the form, a Released register opens in
                // view mode and any other status in OK mode. Errors are reported, but a load has
                // nothing to cancel.
                if(tempUdo.U_Status == InventoryRegisterStatus.Released)
                {
                    tempForm.Mode = BoFormMode.fm_VIEW_MODE;
                }
                else
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive comparison, so any other form type is ignored by this
            // handler.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg");
        }
    }
}
