/*
 * Checks and adjusts SAP Business One form data events for forms of type "DORBEFEN_OIOP_CODE",
 * covering add, update and delete of an operation in/out property document and the form state
 * after a load. Each active handler creates a new document through UdoFactoryClass and fills it
 * from the form with LoadFromForm. It then either asks the document for a pre-save result, checks
 * CanDelete, or writes the document back to the form. Results go back to the framework through
 * SetBubbleEvent, where false cancels the operation, sometimes with a message. The after-add and
 * after-update handlers do no work.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.RightClick;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    /// <summary>
    /// The form type named here is the same string that HandleEvent tests for.
    /// </summary>
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    internal class OperationIOPropertyDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public OperationIOPropertyDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The add and update handlers take the form from the event info, while the delete
                // handler uses the application's active form.
                var form = businessObjectInfo.CurrentForm;
                // If either cast yields null, the next line throws outside the inner try, so the
                // outer catch rethrows it instead of showing a status-bar message.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationIOProperty) as API.Documents.OperationInOutProperty.IOperationInOutProperty;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // The result of the pre-add check decides whether the add goes ahead; an
                    // exception here is reported on the status bar and cancels the add.
                    SetBubbleEvent((udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // The message is the translated text, a colon, then the exception text, for
                    // example "<translated>: value missing", shown briefly as an error.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // The outer catch only rethrows, so failures while building or loading the
                // document reach the caller unchanged.
                throw;
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // No work is done after a successful add.
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The document is built and loaded from the form in the same way as in the add
                // handler.
                var form = businessObjectInfo.CurrentForm;
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationIOProperty) as API.Documents.OperationInOutProperty.IOperationInOutProperty;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // Same pattern as add: the pre-update check sets the bubble flag, and a
                    // failure shows a translated status-bar error and cancels the update.
                    SetBubbleEvent((udo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    // Uses the update translation key instead of the add key, with the same
                    // message layout.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // No work is done after a successful update.
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                // Assigned without a cast, so the factory's declared result must already fit the
                // interface.
                API.Documents.OperationInOutProperty.IOperationInOutProperty udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationIOProperty);
                try
                {
                    // The form is frozen while it is read, and the finally block unfreezes it even
                    // when loading or the check throws.
                    form.Freeze(true);
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    // If the document refuses deletion, its ErrorDescription becomes the cancel
                    // message. Otherwise the bubble flag is left as it is and the delete goes
                    // ahead.
                    if (!udo.CanDelete()) SetBubbleEvent(false, udo.ErrorDescription);
                }
                catch (Exception e)
                {
                    // Any exception from loading or from CanDelete cancels the delete and shows
                    // that exception's text.
                    SetBubbleEvent(false, e.Message);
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

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // The document is read from the form and written straight back, so the form shows
                // the document's own view of the record just loaded.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationIOProperty) as API.Documents.OperationInOutProperty.IOperationInOutProperty;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                (udo as API.Core.UIUDOBean).LoadToForm(form);
                // View mode is left alone. Other modes are reset to OK mode, so the load does not
                // leave the form looking edited.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    // The oprCodBox item is locked when the record cannot be deleted and unlocked
                    // otherwise, so a lock set for one record does not carry over to the next.
                    if (!udo.CanDelete()) form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    else form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive match: events from any other form type are not handled by this
            // class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }
    }
}
