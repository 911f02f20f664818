/*
 * Runs the business-object data events of the "DORBEFEN_InvReg" form. Each handler gets an
 * inventory register object from UdoFactoryClass and fills it from the current form with
 * LoadFromForm. The before-events then run a check. If the check fails or throws, the handler
 * shows a status bar error and calls SetBubbleEvent(false) to cancel the operation. The update
 * pair is order-dependent: OnFormDataUpdateBefore stores the form and object in the tempForm and
 * tempUdo fields, and OnFormDataUpdateAfter reuses them.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [EnableEvent("DORBEFEN_InvReg")]
    internal partial class InventoryRegisterDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Validates a new record before it is saved. LoadToFormBeforeAdd returning false is
        /// treated as a failed check, and IRObject.ErrorDescription supplies the message shown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            try
            {
                SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;

                try
                {
                    // The form stays frozen while the object reads and writes it. The finally
                    // block unfreezes it on success, on a failed check and on an exception.
                    Form.Freeze(true);
                    var IRObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.InventoryRegister) as IInventoryRegister;
                    (IRObject as UIUDOBean).LoadFromForm(Form);
                    if (!(IRObject as UIUDOBean).LoadToFormBeforeAdd(Form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                            IRObject.ErrorDescription);
                        // Cancelling the bubble stops the add, so the record is not stored.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception E)
                {
                    // Any exception is reported and logged, and the add is also cancelled, so a
                    // failure never lets the record through unchecked.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", E.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(E.Message, true, E);
                    SetBubbleEvent(false);
                }
                finally
                {
                    Form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // The outer catch rethrows with the original stack trace. Most exceptions never
                // reach it, because the inner catch handles everything except failures of
                // CurrentForm or of the final unfreeze.
                throw;
            }
        }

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

        /// <summary>
        /// Unlike the add and delete handlers, this one keeps its form and object in fields instead
        /// of locals, and it does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
               
            try
            {
                try
                {
                    // These assignments must happen before OnFormDataUpdateAfter runs, because
                    // that handler uses tempForm and tempUdo without checking them.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.InventoryRegister) as IInventoryRegister;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // LoadToFormBeforeUpdate returning false blocks the update and shows the
                    // object's ErrorDescription.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                            tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception E)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", E.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(E.Message, true, E);
                    SetBubbleEvent(false);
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
                    // Creates a one-character "Load" user data source on the form. The empty catch
                    // ignores any failure, such as the source already existing after an earlier
                    // update, so the reload below still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                { }

                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Freeze(false) is called in both the success and the catch path, so the form
                    // is unfrozen whether or not LoadToForm throws.
                    tempForm.Freeze(false);
                }
                catch (Exception E)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", E.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(E.Message, true, E);
                }

                try
                {
                    // Marks "Load" as "1" only after the reload attempt, and ignores any failure.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                { }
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
                SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;

                try
                {
                    Form.Freeze(true);
                    var IRObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.InventoryRegister) as IInventoryRegister;
                    (IRObject as UIUDOBean).LoadFromForm(Form);
                    // Deletion proceeds only if CanDelete returns true for the object loaded from
                    // the form; otherwise the delete is cancelled.
                    if (!IRObject.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
                            IRObject.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception E)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", E.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(E.Message, true, E);
                    SetBubbleEvent(false);
                }
                finally
                {
                    Form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, it is read from the form and written back with LoadToForm, and
        /// then the form mode is set.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            try
            {
                SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;

                try
                {
                    Form.Freeze(true);
                    var IRObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.InventoryRegister) as IInventoryRegister;                    
                    (IRObject as UIUDOBean).LoadFromForm(Form);
                    (IRObject as UIUDOBean).LoadToForm(Form);

                    // A Closed register opens in view mode. Any other status opens in OK mode, and
                    // setting it after LoadToForm leaves the form in that mode.
                    if (IRObject.U_Status == API.Documents.InventoryRegister.InventoryRegisterStatus.Closed)
                        Form.Mode = BoFormMode.fm_VIEW_MODE;
                    else
                        Form.Mode = BoFormMode.fm_OK_MODE;

                }
                catch (Exception E)
                {
                    // Load errors are only reported and logged. A data load event cannot be
                    // cancelled here, so no bubble flag is set.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", E.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(E.Message, true, E);
                }
                finally
                {
                    Form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Restricts these handlers to forms whose FormTypeEx is exactly "DORBEFEN_InvReg".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            try
            {
                // The match is exact and case-sensitive, so a differently cased form type will not
                // be handled.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
