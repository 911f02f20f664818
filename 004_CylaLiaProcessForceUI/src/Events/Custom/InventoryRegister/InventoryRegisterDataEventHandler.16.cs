/*
 * Checks and refreshes Inventory Register documents around SAP Business One form data events such
 * as add, update, delete and load. Each handler builds an InventoryRegister object from
 * ObjectTypes.InventoryRegister, fills it from the current form and then validates it or writes it
 * back. When a check fails or throws, the handler shows a status bar error and calls
 * SetBubbleEvent(false) so the action does not go on. The update pair shares state:
 * OnFormDataUpdateBefore stores the form and object in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them. HandleEvent limits all of this to forms of type
 * "DORBEFEN_InvReg".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Logging;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [EnableEvent("DORBEFEN_InvReg")]
    [LogAspect]
    internal partial class InventoryRegisterDataEventHandler : ApplicationDataEvent
    {
        public InventoryRegisterDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Fills a new InventoryRegister from the form, then lets LoadToFormBeforeAdd approve the
        /// add. If it returns false, the object's ErrorDescription is shown and the add is stopped
        /// through SetBubbleEvent(false).
        /// </summary>
        [Log()]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // The form stays frozen while the object reads from and writes to it. The
                    // finally block unfreezes it whether the check passes, fails or throws.
                    form.Freeze(true);
                    IInventoryRegister InventoryRegister = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
                    (InventoryRegister as UIUDOBean).LoadFromForm(form);

                    if (!(InventoryRegister as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", InventoryRegister.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // An exception is shown, registered and also stops the add. So an error during
                    // the check can never let the add through.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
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
        /// Nothing to do after an add; any exception is rethrown unchanged.
        /// </summary>
        [Log()]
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
        /// Keeps the form and object in tempForm and tempUdo rather than in locals.
        /// OnFormDataUpdateAfter reuses these exact instances, so it depends on this method having
        /// run first for the same update. Unlike the add and delete handlers, this one does not
        /// freeze the form.
        /// </summary>
        [Log()]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the update in the same way a false result from
                // LoadToFormBeforeUpdate does.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Writes the object prepared in OnFormDataUpdateBefore back into the form once the update
        /// has finished. Errors here are reported but nothing is stopped.
        /// </summary>
        [Log()]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds a "Load" user data source of short number type with size 1. Any
                    // exception from Add is swallowed so that the reload below still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception exc)
                {
                    //do nothing
                }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // There is no finally block here, so the form is unfrozen separately on the
                    // success path and in the catch.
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
                    // After the reload, the "Load" source is set to "1". Failures here are
                    // ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception exc)
                {
                    //do nothing
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Fills a new object from the form and asks CanDelete, through the IUDOBean interface,
        /// whether the record may be removed. If not, its ErrorDescription is shown and the delete
        /// is stopped.
        /// </summary>
        [Log()]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IInventoryRegister InventoryRegister = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
                    (InventoryRegister as UIUDOBean).LoadFromForm(form);

                    if (!(InventoryRegister as IUDOBean).CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", InventoryRegister.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // An exception stops the delete as well, so an error never lets the record be
                    // removed.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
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
        /// Reloads the object from the form and writes it back, then sets the form mode from the
        /// document status. Errors are shown and registered, but the load itself is not stopped.
        /// </summary>
        [Log()]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IInventoryRegister InventoryRegister = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
                    (InventoryRegister as UIUDOBean).LoadFromForm(form);  
                    (InventoryRegister as UIUDOBean).LoadToForm(form);

                    // For example, a document whose U_Status is Canceled opens in view mode. Any
                    // other status gives OK mode, which marks the freshly loaded form as
                    // unchanged.
                    if (InventoryRegister.U_Status == InventoryRegisterStatus.Canceled)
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
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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
        /// Filters events by form type, so that only Inventory Register forms reach the handlers
        /// above.
        /// </summary>
        [Log()]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms whose FormTypeEx is "DORBEFEN_InvReg" are handled by this
                // class.
                return (businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

    }
}
