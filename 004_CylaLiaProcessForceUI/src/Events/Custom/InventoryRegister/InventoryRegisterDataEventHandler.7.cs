/*
 * Checks and syncs inventory register documents around the form's add, update, delete and load
 * data events. Each handler gets a new inventory register object from the factory, fills it from
 * the form, and asks it to check or prepare the data. A rejected check or any exception shows a
 * status bar error and calls SetBubbleEvent(false). Update is split across two events that share
 * the form and object through the tempForm and tempUdo fields, so OnFormDataUpdateBefore must run
 * before OnFormDataUpdateAfter. Loading sets the form mode from the document status.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    /// <summary>
    /// Handles data events only for forms of type DORBEFEN_InvReg; HandleEvent repeats the same check.
    /// </summary>
    [EnableEvent("DORBEFEN_InvReg")]
    internal partial class InventoryRegisterDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The form is frozen while the object is built and checked, and the finally block
        /// unfreezes it even when the factory, LoadFromForm or the check throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ProcessForceInventoryRegister) as IInventoryRegister;
                var uiBean = udo as CylaLia.ProcessForce.API.Core.UIUDOBean;
                uiBean.LoadFromForm(form);
                // A false result means the document rejected the form data, and its
                // ErrorDescription then supplies the status bar message.
                var operationResult = uiBean.LoadToFormBeforeAdd(form);
                if (!operationResult)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    // Clearing the bubble flag keeps the add from going ahead. The catch below
                    // does the same for any exception.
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

        /// <summary>
        /// Unlike the add handler, this one does not freeze the form. The form and object are kept
        /// in fields so that OnFormDataUpdateAfter can write this same object back after the
        /// update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ProcessForceInventoryRegister) as IInventoryRegister;
                var uiBean = tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean;
                uiBean.LoadFromForm(tempForm);
                var operationResult = uiBean.LoadToFormBeforeUpdate(tempForm);
                if (!operationResult)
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
                // Any failure here is ignored, so a repeat update on the same form still goes on
                // to the LoadToForm step.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
                // Ignore if datasource already exists
            }

            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                // With no finally block, Freeze(false) is called separately on the success path
                // and in the catch.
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
                // "Load" is set to "1" after the LoadToForm attempt, whether or not it succeeded.
                // Any error while setting it is discarded.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Before a delete, the document is only loaded from the form and asked CanDelete. A false
        /// result or any exception cancels the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ProcessForceInventoryRegister) as IInventoryRegister;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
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

        /// <summary>
        /// Errors in this handler are shown and registered, but SetBubbleEvent is not called,
        /// unlike the before-event handlers.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ProcessForceInventoryRegister) as CylaLia.ProcessForce.API.Documents.InventoryRegister.IInventoryRegister;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                // A Closed register is put into fm_VIEW_MODE. Every other status is put into
                // fm_OK_MODE.
                if (udo.U_Status == InventoryRegisterStatus.Closed)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_VIEW_MODE;
                }
                else
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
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
            // The == comparison is ordinal and case-sensitive, so a form type that differs only in
            // letter case is not handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg";
        }
    }
}
