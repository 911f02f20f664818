/*
 * Handles the data events of forms whose FormTypeEx is "DORBEFEN_InvReg", as HandleEvent checks.
 * Each handler asks the factory for a new inventory register document and fills it from the
 * current form. The document then either validates the pending action or writes its data back to
 * the form. Failures show a status bar message, are registered with ExceptionHandler and, in the
 * before-handlers, call SetBubbleEvent(false), which cancels the action. An update spans two
 * calls: OnFormDataUpdateBefore stores the form and document in the fields tempForm and tempUdo,
 * and OnFormDataUpdateAfter reuses them, so it depends on the before-handler having run first.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [Log]
    [EnableEvent("DORBEFEN_InvReg")]
    internal partial class InventoryRegisterDataEventHandler : ApplicationDataEvent
    {
        public InventoryRegisterDataEventHandler()
        {
        }

        /// <summary>
        /// The form stays frozen while the document reads and rewrites it. The finally block
        /// unfreezes it on every path, including after a caught exception.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.upt_InventoryRegister) as IInventoryRegister;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // LoadToFormBeforeAdd returns false when the document rejects the add. Its
                    // ErrorDescription is then shown, and bubbling is switched off so the record
                    // is not added.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // An exception cancels the add just as a failed check does, so a failed
                    // validation never lets the record through.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // The outer catch only rethrows, and throw keeps the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Nothing runs after an add; the try block is empty.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike add, delete and load, this handler does not freeze the form, yet
                // OnFormDataUpdateAfter calls Freeze(false) on it.
                try
                {
                    // These go into fields rather than locals because OnFormDataUpdateAfter reads
                    // them. If that handler runs without this one, it works on whatever form and
                    // document the last update stored.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.upt_InventoryRegister) as IInventoryRegister);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds a user data source named "Load". The empty catch lets the handler go on
                    // if the add throws, so the reload below still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception ex)
                {
                }
                // Writes the document captured before the update back into the same form.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    // The form is unfrozen on the error path too, because this block has no
                    // finally.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // Sets "Load" to "1" only after the reload has been attempted; a failure here
                    // is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.upt_InventoryRegister) as IInventoryRegister;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // The document's CanDelete decides. False shows its ErrorDescription and
                    // cancels the delete.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the form from the loaded record, then sets the mode from the record's status.
        /// Errors are reported, but a load has nothing to cancel.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.upt_InventoryRegister) as IInventoryRegister;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    // For example, a register whose U_Status is Released opens in view mode, while
                    // any other status opens in OK mode.
                    if (udo.U_Status == InventoryRegisterStatus.Released)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_VIEW_MODE;
                    else
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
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
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Limits this handler to forms whose FormTypeEx is "DORBEFEN_InvReg".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This is an exact, case-sensitive string match, so a form type such as
                // "DORBEFEN_InvReg_1" is not handled.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
