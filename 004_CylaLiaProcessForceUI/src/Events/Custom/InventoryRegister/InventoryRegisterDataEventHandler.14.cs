/*
 * Handles SAP Business One form data events for DORBEFEN_InvReg forms by passing each add, update,
 * delete and load through an inventory register document made by the ProcessForce UDO factory.
 * Each handler copies the form's values into a new document with LoadFromForm, then asks it to
 * validate or to write values back to the form. A rejection or exception shows a status bar
 * message and, in the before-events, cancels the action with SetBubbleEvent(false). Update spans
 * two events: OnFormDataUpdateBefore stores the form and document in fields, and
 * OnFormDataUpdateAfter reuses them, so it depends on the before-handler having run first for the
 * same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    /// <summary>
    /// The attribute ties this handler to the DORBEFEN_InvReg form type, and HandleEvent repeats
    /// the same check at runtime.
    /// </summary>
    [EnableEvent("DORBEFEN_InvReg")]
    internal class InventoryRegisterDataEventHandler : ApplicationDataEvent
    {
        public InventoryRegisterDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before the record is added. If LoadToFormBeforeAdd returns false, the document's
        /// ErrorDescription is shown and bubbling is cancelled, so the add does not go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                CylaLia.ProcessForce.API.Documents.InventoryRegister.IInventoryRegister reportPostingUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Type_InventoryRegister_CODE) as CylaLia.ProcessForce.API.Documents.InventoryRegister.IInventoryRegister;
                reportPostingUdo.LoadFromForm(form);
                if (!reportPostingUdo.LoadToFormBeforeAdd(form))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { reportPostingUdo.ErrorDescription });
                    SetBubbleEvent(false);
                }
                // Returning inside the try still runs the finally block, so the form is unfrozen
                // on the success path, the rejection path and the exception path alike.
                return;
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                // Besides the status bar text, the exception is passed to the shared exception
                // handler together with its message.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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
        /// State shared by the two update handlers. Each update-before overwrites both fields, and
        /// nothing clears them afterwards.
        /// </summary>
        Form tempForm;
        CylaLia.ProcessForce.API.Documents.InventoryRegister.IInventoryRegister tempUdo;

        /// <summary>
        /// This handler makes no Freeze call itself; OnFormDataUpdateAfter calls Freeze(false) on
        /// the stored form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("",
                                 CylaLia.ProcessForce.API.Core.ObjectTypes.Type_InventoryRegister_CODE) as CylaLia.ProcessForce.API.Documents.InventoryRegister.IInventoryRegister;
                tempUdo.LoadFromForm(tempForm);
                // A false result rejects the update. The document's ErrorDescription is shown and
                // bubbling is cancelled, so the update is not saved.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Runs after the update has been saved. It writes the document built in
        /// OnFormDataUpdateBefore back into the same form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any error from adding the "Load" user data source, for example because the form
                // already has one from an earlier update, is swallowed so that the rest of the
                // handler still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch { }
            try
            {
                // Errors from LoadToForm are shown and registered, but the update is not
                // cancelled, because it has already been saved.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Sets "Load" to "1" only after LoadToForm has run. Any failure is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch { }
        }

        /// <summary>
        /// Runs before deletion. When the document's CanDelete returns false, its ErrorDescription
        /// is shown and the delete is cancelled. An exception also cancels it.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                CylaLia.ProcessForce.API.Documents.InventoryRegister.IInventoryRegister reportPostingUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("",
                    CylaLia.ProcessForce.API.Core.ObjectTypes.Type_InventoryRegister_CODE) as CylaLia.ProcessForce.API.Documents.InventoryRegister.IInventoryRegister;

                reportPostingUdo.LoadFromForm(form);
                if (!reportPostingUdo.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { reportPostingUdo.ErrorDescription });
                    SetBubbleEvent(false);
                }
                return;
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, its values go into the document and straight back to the form, so
        /// the form shows whatever LoadToForm writes. The form mode is then set from the status.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                var r = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Type_InventoryRegister_CODE) as CylaLia.ProcessForce.API.Documents.InventoryRegister.IInventoryRegister;
                r.LoadFromForm(form);
                r.LoadToForm(form);

                // A Closed register opens in view mode. Every other status opens in OK mode. On an
                // exception the mode is left as it was, and only an error message is shown.
                if (r.U_Status == CylaLia.ProcessForce.API.Documents.InventoryRegister.InventoryRegisterStatus.Closed)
                    form.Mode = BoFormMode.fm_VIEW_MODE;
                else
                    form.Mode = BoFormMode.fm_OK_MODE;

            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_InvReg are handled. This matches the EnableEvent attribute
            // on the class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg";
        }
    }
}
