/*
 * Hooks the add, update, delete and load data events of the inventory register form and runs each
 * one through an inventory register document built by the factory. Each before-event reads the
 * form into a new document and asks it to validate or prepare the form. When that check fails or
 * throws, the event shows a status bar error and cancels the action. The update pair shares a form
 * and a document through class members, so OnFormDataUpdateAfter relies on OnFormDataUpdateBefore
 * having run first. After a load, the document is written back to the form and the form mode is
 * set from the document's status.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.UI;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using CylaLia.ProcessForce.UI.Windows.InventoryRegister;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [EnableEvent("DORBEFEN_InvReg")]
    partial class InventoryRegisterDataEventHandler : ApplicationDataEvent
    {
         public InventoryRegisterDataEventHandler()
        {
        }

        /// <summary>
        /// The form stays frozen while it is read and refilled, and the finally block unfreezes it
        /// even when an exception is caught.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // The cast with as gives null if the factory result is not an IInventoryRegister;
                // the next call would then throw into the catch below.
                IInventoryRegister tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_InventoryRegister) as IInventoryRegister;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // A false result means the document rejected the form's data, and its
                // ErrorDescription carries the reason shown to the user.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                                                       tempUdo.ErrorDescription);
                    // Clearing the bubble flag stops SAP Business One from carrying out the add.
                    SetBubbleEvent(false);
                }
            }
            catch(System.Exception E)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", E.Message);
                ExceptionHandler.RegisterError(E.Message, true, E);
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
                // tempForm and tempUdo are class members, not locals, so the form and document
                // captured before the update stay available to OnFormDataUpdateAfter. Unlike add
                // and delete, this method does not freeze the form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_InventoryRegister) as IInventoryRegister;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", 
                                                       tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception E)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", E.Message);
                ExceptionHandler.RegisterError(E.Message, true, E);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Refreshes the form from the document kept by OnFormDataUpdateBefore and depends on that
        /// method having set tempForm and tempUdo.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Creates a user data source named Load; any exception from Add is swallowed so it
                // cannot stop the reload that follows.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch
            {
            }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // This method has no finally block, so the form is unfrozen on the success path
                // and again on the error path.
                tempForm.Freeze(false);
            }
            catch(System.Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }

            try
            {
                // Once the reload is done, Load is set to "1"; any failure here is also ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInventoryRegister tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_InventoryRegister) as IInventoryRegister;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // The delete is cancelled only when CanDelete returns false, and the reason shown
                // comes from ErrorDescription.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
                                                       tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch(System.Exception E)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", E.Message);
                ExceptionHandler.RegisterError(E.Message, true, E);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_InventoryRegister) as IInventoryRegister;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // A closed register is shown read-only in view mode. Any other status puts the
                // form in OK mode, the mode of a saved record with no pending changes.
                if (udo.U_Status == InventoryRegisterStatus.Closed)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_VIEW_MODE;
                }
                else
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                // No bubble flag is cleared here; a load error is only shown and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx equals the string given to the EnableEvent attribute are
            // handled; all other forms get false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg";
        }
    }
}
