/*
 * Validates and refreshes inventory register documents around SAP Business One form data events,
 * for the forms that HandleEvent accepts. Before add, update and delete, it gets a fresh document
 * object from the factory, fills it from the form and asks it whether the action may go on. If the
 * object refuses, or anything throws, it shows a status bar error and clears the bubble flag.
 * Update is split across two events that share tempForm and tempUdo: the before handler sets them
 * and the after handler reuses them, so the after handler depends on the before handler having
 * run. After load, the object is written back to the form, and the form mode follows its status.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [EnableEvent("DORBEFEN_InvReg")]
    partial class InventoryRegisterDataEventHandler : ApplicationDataEvent
    {
        public InventoryRegisterDataEventHandler() { }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the object reads and writes the form. The finally
                // block unfreezes it even when an exception is thrown.
                form.Freeze(true);
                // If either cast fails, the as operator yields null, and the next call throws a
                // NullReferenceException that the catch below handles.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.InventoryRegister) as IInventoryRegister;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                // A false result means the object rejected the add, and ErrorDescription then
                // holds the reason shown to the user.
                if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                // The exception is both shown and registered, and the bubble flag is cleared, so a
                // throw also blocks the add.
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }

        }
        /// <summary>
        /// Nothing is done after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // These are stored in fields rather than locals so that OnFormDataUpdateAfter can
                // reach the same form and object after the save.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.InventoryRegister) as IInventoryRegister;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                // This works like the add check, but the form is not frozen here.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from Add is swallowed, so the handler goes on whether or not the
                // "Load" source could be created.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            // There is no finally block here, so Freeze(false) is called on both the success path
            // and the catch path.
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception exc)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            try
            {
                // "Load" is set to "1" only after LoadToForm has been attempted. A failure of this
                // write is ignored as well.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.InventoryRegister) as IInventoryRegister;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // Here the object only reads the form. CanDelete alone decides whether the delete
                // goes ahead.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Errors here are shown and registered, but the bubble flag is left alone.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.InventoryRegister) as IInventoryRegister;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                // A closed register opens in view mode, which makes it read-only. Any other status
                // gives OK mode, where it can still be edited.
                if (udo.U_Status == InventoryRegisterStatus.Closed)
                {
                    form.Mode = BoFormMode.fm_VIEW_MODE;
                }
                else
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_InvReg" are handled; events from every other form are
            // passed by.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg";
        }
    }
}
