/*
 * Checks inventory register forms around SAP Business One data events and keeps them in step with
 * a fresh inventory register document. Before an add, update or delete, it builds a new document
 * from the form's contents and lets that document approve or refuse the action. After a load or
 * update, it writes the document back into the form. Updates span two calls: the before-update
 * handler stores the form and document in tempForm and tempUdo, and the after-update handler
 * reuses them, so it relies on the before-update call for the same save having run first. Failures
 * go to the status bar and ExceptionHandler.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [EnableEvent("DORBEFEN_InvReg")]
    internal partial class InventoryRegisterDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// PostSharp's Log attribute with AttributeExclude keeps the empty constructor out of
        /// logging.
        /// </summary>
        [Log(AttributeExclude = true)]
        public InventoryRegisterDataEventHandler()
        {
        }

        [LogOptions(MemberKind = LogElementKind.ImplicitName)]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read before the try so that the finally block can always unfreeze it.
            global::SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads from it and
                // writes to it, and the finally block releases it even when an exception is
                // thrown.
                form.Freeze(true);

                // A new, empty document is created for each add rather than reused, so its state
                // comes only from the form it loads from next.
                IInventoryRegister udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;

                (udo as UIUDOBean).LoadFromForm(form);

                // LoadToFormBeforeAdd returns false when the document refuses the add, and its
                // ErrorDescription then holds the reason shown to the user.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    // In SAP Business One before-events, a false bubble flag cancels the pending
                    // action, here the add.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                // An exception during the check blocks the add just as a refused check does.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [LogOptions(MemberKind = LogElementKind.ImplicitName)]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [LogOptions(MemberKind = LogElementKind.ImplicitName)]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields rather than locals because
                // OnFormDataUpdateAfter reuses both once the update has been written.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // A false result cancels the update and shows the document's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        [LogOptions(MemberKind = LogElementKind.ImplicitName)]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a one-character "Load" user data source to the form. Any exception is
                // swallowed so that the reload below runs regardless.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) is called on both the success and the failure path rather than in
                // a finally block.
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
                // The value is set only after LoadToForm has been attempted, so anything reading
                // "Load" sees "1" only after the reload step. A failure here is ignored like the
                // Add above.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        [LogOptions(MemberKind = LogElementKind.ImplicitName)]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            global::SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IInventoryRegister udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;

                (udo as UIUDOBean).LoadFromForm(form);

                // Deletion is checked with CanDelete rather than a LoadToForm call, so nothing is
                // written back to the form on this path.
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
                // Any exception while checking also cancels the delete.
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [LogOptions(MemberKind = LogElementKind.ImplicitName)]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            global::SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // The document is filled from the newly loaded record and then written straight
                // back, so the form shows the document's view of the record before the mode is
                // chosen.
                IInventoryRegister udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;

                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);

                // Released and closed registers open in view mode so they cannot be edited, and all other
                // statuses open in OK mode.
                if (udo.U_Status == CylaLia.ProcessForce.API.Documents.InventoryRegister.InventoryRegisterStatus.InventoryRegisterReleased
                    || udo.U_Status == CylaLia.ProcessForce.API.Documents.InventoryRegister.InventoryRegisterStatus.InventoryRegisterClosed)
                {
                    form.Mode = BoFormMode.fm_VIEW_MODE;
                }
                else
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                // A load failure is only reported; no bubble flag is cleared, since this runs
                // after the load.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [LogOptions(MemberKind = LogElementKind.ImplicitName)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Restricts this handler to forms whose FormTypeEx is exactly "DORBEFEN_InvReg".
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg";
        }
    }
}
