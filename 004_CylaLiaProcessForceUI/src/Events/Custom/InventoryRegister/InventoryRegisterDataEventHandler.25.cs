/*
 * Validates and syncs the inventory register form around the SAP Business One data events. Before
 * add, update and delete, it builds an inventory register document from the form's contents and
 * cancels the event with SetBubbleEvent(false) when the document rejects it or an exception
 * occurs, showing a status bar error. An update is split across two calls: OnFormDataUpdateBefore
 * stores the form and document in the tempForm and tempUdo fields, and OnFormDataUpdateAfter
 * reuses them to write the document back, so the before step must run first. After a load, the
 * document is rewritten to the form and the form mode is chosen from its status.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;


namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [EnableEvent("DORBEFEN_InvReg")]
    partial class InventoryRegisterDataEventHandler : ApplicationDataEvent
    {
        public InventoryRegisterDataEventHandler() : base() { }

        /// <summary>
        /// Runs before the add is committed, so any failure here stops the new record from being
        /// added.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads from and writes
                // back to it, and the finally block unfreezes it on every path, including the
                // early returns.
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_InvReg) as IInventoryRegister;
                (udo as UIUDOBean).LoadFromForm(form);
                // A false result means the document refused the add. Its ErrorDescription is
                // shown, and because the event is not bubbled, the add is cancelled.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                // Exceptions are shown to the user and also passed to the shared error handler.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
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
                // These are kept in fields because OnFormDataUpdateAfter gets no document of its
                // own and works on this same form and document instance.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_InvReg) as IInventoryRegister;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // A false result cancels the update in the same way that the add path cancels an
                // add.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The "Load" data source can only be added once per form. On later updates the add
                // throws, and the empty catch lets processing go on.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                // There is no finally block here, so both the success path and the catch path
                // unfreeze the form themselves.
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
                // The flag is set to "1" only after the document has been written back. Failures
                // are ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_InvReg) as IInventoryRegister;
                (udo as UIUDOBean).LoadFromForm(form);


                // A false result from CanDelete keeps the record and shows the document's reason.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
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
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_InvReg) as IInventoryRegister;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // A Final register opens in view mode, so it can't be edited. Any other status
                // leaves the form in OK mode.
                if (udo.U_Status == InventoryRegisterStatus.Final)
                    form.Mode = BoFormMode.fm_VIEW_MODE;
                else
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // No event is cancelled on this path, because the load has already happened and
                // the error is only reported.
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The handler takes part only when the form's type string equals the enum name
            // ObjectTypes.DORBEFEN_InvReg.ToString().
            return businessObjectInfo.FormTypeEx == ObjectTypes.DORBEFEN_InvReg.ToString();
        }
    }
}
