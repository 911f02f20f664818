/*
 * Checks and reloads inventory register documents on SAP Business One forms of type
 * DORBEFEN_InvReg as they are added, updated, deleted and loaded. Each handler asks the factory
 * for a new document object and fills it from the current form. It then lets that object accept or
 * refuse the operation, and a refusal or exception shows a status bar error and cancels the event
 * with SetBubbleEvent(false). Updates are split in two: the before handler keeps the form and
 * document in the shared fields tempForm and tempUdo, and the after handler writes back from them,
 * so it depends on the before handler having run first for the same update.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [EnableEvent("DORBEFEN_InvReg")]
    internal partial class InventoryRegisterDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while the document reads from it, and the
                // finally block always unfreezes it, whether the add is accepted, refused or
                // throws.
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.InventoryRegister); 
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // A false result refuses the add, and the document's ErrorDescription then holds
                // the reason shown to the user.
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    // Turning bubbling off cancels the add, so nothing is saved.
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ce)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ce.Message);
                // Besides the status bar message, the exception itself is passed to
                // ExceptionHandler before the add is cancelled.
                ExceptionHandler.RegisterError(ce.Message, true, ce);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing runs after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields instead of locals so that OnFormDataUpdateAfter can write this
                // same document back onto this same form once the update has gone through.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.InventoryRegister) as API.Documents.InventoryRegister.IInventoryRegister;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);

            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The empty catch ignores any failure here, such as the data source already
                    // existing from an earlier update on the same form, so the reload below still
                    // runs.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }
                try
                {
                   
                    (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                    // With no finally block, the form is unfrozen in both the success path and the
                    // catch path.
                    tempForm.Freeze(false);
                }
                catch (System.Exception e)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                try
                {
                    // The "Load" data source is set to "1" only after the reload has been
                    // attempted, and any error in setting it is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch { }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.InventoryRegister); 
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // The document filled from the form decides whether deletion is allowed, and a
                // refusal cancels the delete with its ErrorDescription as the message.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ce)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ce.Message);
                ExceptionHandler.RegisterError(ce.Message, true, ce);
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
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.InventoryRegister) as API.Documents.InventoryRegister.IInventoryRegister;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                (udo as API.Core.UIUDOBean).LoadToForm(form);

                // A Released document is shown read-only in view mode, and any other status leaves
                // the form in OK mode.
                if (udo.U_Status == API.Documents.InventoryRegister.InventoryRegisterStatus.Released)
                {
                    form.Mode = BoFormMode.fm_VIEW_MODE;
                }
                else
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                // Load errors are reported but the event is not cancelled, and the form is still
                // unfrozen.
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
            // Only forms of type DORBEFEN_InvReg are handled; all other forms are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg";
        }
    }
}
