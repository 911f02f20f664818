/*
 * Checks and reloads Inventory Register form data around SAP Business One form data events. Each
 * handler has the factory create an empty Inventory Register document, fills it from the current
 * form with LoadFromForm, and then has it check or rewrite the form. If a check returns false or a
 * step throws, the handler shows a status bar error and calls SetBubbleEvent(false) to cancel the
 * add, update or delete. The update pair shares the tempForm and tempUdo fields, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter for the same form.
 */
using CylaLia.Core.Authorizations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Authorizations;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [EnableEvent("DORBEFEN_InvReg")]
    internal partial class InventoryRegisterDataEventHandler : ApplicationDataEvent
    {
        public InventoryRegisterDataEventHandler()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from repainting while the document reads and writes it;
                // the finally block unfreezes the form even when a step throws.
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, (API.Core.ObjectTypes)ObjectTypes.InventoryRegister) as IInventoryRegister;
                (udo as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returns false to reject the add, and the document's
                // ErrorDescription then holds the reason shown to the user.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    // Returning false through the bubble event cancels the add, so a document that
                    // fails its check is never saved.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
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
                // These fields carry the form and the filled document into OnFormDataUpdateAfter,
                // which has no other way to reach this instance.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, (API.Core.ObjectTypes)ObjectTypes.InventoryRegister) as IInventoryRegister;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result rejects the update, the same way LoadToFormBeforeAdd rejects an
                // add.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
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
                // Add throws when a "Load" source already exists from an earlier update on this
                // form; the empty catch lets repeated updates go on.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // The form is unfrozen on both paths so a failed reload does not leave it frozen.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Sets the "Load" source to "1" once the reload has been attempted; any failure
                // here is ignored.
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
                var udo = UdoFactoryClass.CreateDocument(string.Empty, (API.Core.ObjectTypes)ObjectTypes.InventoryRegister) as IInventoryRegister;
                (udo as UIUDOBean).LoadFromForm(form);
                // CanDelete alone decides whether deletion is allowed; false cancels it and shows
                // ErrorDescription.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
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

                var udo = UdoFactoryClass.CreateDocument(string.Empty, (API.Core.ObjectTypes)ObjectTypes.InventoryRegister) as IInventoryRegister;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // A Released register opens in view mode, which is read-only; a register with any
                // other status opens in OK mode.
                if (udo.U_Status == InventoryRegisterStatus.Released)
                {
                    form.Mode = BoFormMode.fm_VIEW_MODE;
                }
                else
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Restricts the handler to forms whose FormTypeEx is "DORBEFEN_InvReg". The match is
            // exact and case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg";
        }
    }
}
