/*
 * Handles data events for forms whose FormTypeEx is "DORBEFEN_OIOP_CODE". Before an add, update or
 * delete, each handler builds a new document from the factory and copies the form's values into
 * it. The pre-add step, the pre-update step or the CanDelete check then decides, through
 * SetBubbleEvent, whether the action goes ahead. After a load, the document is written back to the
 * form, the form is put in OK mode unless it is in view mode, and "oprCodBox" is made editable or
 * not according to CanDelete. Each call creates its own document, so no state is shared between
 * events.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms.Controllers;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using CylaLia.ProcessForce.UI.Forms.OperationInOutProperty;
using SAPbouiCOM;
using System;
using Translation = CylaLia.Core.Translations.Translation;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    /// <summary>
    /// The form type named here is the same string HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    class OperationIOPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationIOPropertyDataEventHandler()
        { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
                // The factory is called with an empty key, so the document's contents come only
                // from LoadFromForm on the next line, not from a stored record.
                var doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OPERATIONIOPROPERTY) as IOperationInOutProperty;
                (doc as UIUDOBean).LoadFromForm(oForm);



                // The add goes ahead only if the pre-add step returns true. If that step throws,
                // the error goes to the status bar and the add is cancelled.
                try { SetBubbleEvent((doc as UIUDOBean).LoadToFormBeforeAdd(oForm)); }
                catch (Exception ex) { ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error); SetBubbleEvent(false); }
            }
            catch (Exception ex)
            {
                // Exceptions outside the inner try, such as from the factory or LoadFromForm, are
                // rethrown unchanged and do not cancel the add through SetBubbleEvent.
                throw;
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing runs after an add, and no follow-up work happens once the record is saved.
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
                var oForm = businessObjectInfo.CurrentForm;
                // The document is created and loaded the same way as in OnFormDataAddBefore, so it
                // holds the form's values before the update is checked.
                var doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OPERATIONIOPROPERTY) as IOperationInOutProperty;
                (doc as UIUDOBean).LoadFromForm(oForm);
                // Same rule as add: the update's outcome follows the pre-update result, and
                // exceptions are shown on the status bar and cancel the update.
                try { SetBubbleEvent((doc as UIUDOBean).LoadToFormBeforeUpdate(oForm)); }
                catch (Exception ex) { ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error); SetBubbleEvent(false); }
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
                // Here the form is taken from the application's active form, not from
                // businessObjectInfo.CurrentForm.
                var oForm = ConnectionHolder.Application.Forms.ActiveForm;
                IOperationInOutProperty doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OPERATIONIOPROPERTY);
                try
                {
                    // Redraw stays frozen while the document loads, and the finally block
                    // unfreezes the form even when loading or CanDelete throws.
                    oForm.Freeze(true);
                    (doc as UIUDOBean).LoadFromForm(oForm);
                    // When CanDelete returns false, the delete is cancelled and the document's
                    // ErrorDescription is passed on as the message.
                    if (!doc.CanDelete())
                        SetBubbleEvent(false, doc.ErrorDescription);
                }
                catch (Exception ex)
                {
                    // A failure while loading or checking also cancels the delete, with the
                    // exception message passed on.
                    SetBubbleEvent(false, ex.Message);
                }
                finally { oForm.Freeze(false); }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
                // The document is read from the form and then written back to it, so the form
                // shows whatever LoadToForm produces from the loaded values.
                var doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OPERATIONIOPROPERTY) as IOperationInOutProperty;
                (doc as UIUDOBean).LoadFromForm(oForm);
                (doc as UIUDOBean).LoadToForm(oForm);
                // A form in view mode keeps its mode and field state, and neither the OK mode nor
                // the "oprCodBox" change is applied.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    oForm.Mode = BoFormMode.fm_OK_MODE;
                    // Records that CanDelete rejects get "oprCodBox" locked, and records it
                    // accepts get the field unlocked, so the state from a previously loaded record
                    // does not carry over.
                    if (!doc.CanDelete())
                        oForm.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    else
                        oForm.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Only events from the "DORBEFEN_OIOP_CODE" form type are handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) =>
            businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
    }
}
