/*
 * Handles SAP Business One form data events for the form type checked in HandleEvent, working on
 * operation in/out property documents. Each handler that does work builds a new document from the
 * factory and loads it from the form. Before an add or update, the document's before-add or
 * before-update check decides whether the action goes ahead. Before a delete, CanDelete decides.
 * After a load, the document writes its values back to the form and CanDelete sets whether the
 * oprCodBox item is editable. The document holds no state between calls.
 */
using System;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;
using SAPbouiCOM;

using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    [Log]
    class OperationIOPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationIOPropertyDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IOperationInOutProperty document = UdoFactoryClass.CreateDocument("", ObjectTypes.ptOperationInOutProperty) as IOperationInOutProperty;
            (document as UIUDOBean).LoadFromForm(form);

            try
            {
                // The result of the before-add check decides whether the add goes ahead; false
                // or an exception cancels it.
                SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                // A failure is shown on the status bar as the translated add-error text followed
                // by the exception message, and the add is then cancelled.
                ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IOperationInOutProperty document = UdoFactoryClass.CreateDocument("", ObjectTypes.ptOperationInOutProperty) as IOperationInOutProperty;
            (document as UIUDOBean).LoadFromForm(form);
            try
            {
                SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                // This mirrors the add path, using the update-error translation and cancelling the
                // update.
                ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler reads the active form, while the other handlers use the form carried by
            // the event info.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            IOperationInOutProperty document = UdoFactoryClass.CreateDocument("", ObjectTypes.ptOperationInOutProperty);
            try
            {
                // Freezing the form while the document loads from it holds back redraws, and the
                // finally block unfreezes it on every path, including the early return.
                form.Freeze(true);
                (document as UIUDOBean).LoadFromForm(form);
                if (!document.CanDelete())
                {
                    // The delete is cancelled with the document's own error description as the
                    // message.
                    SetBubbleEvent(false, document.ErrorDescription);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception while loading or checking also cancels the delete, passing on the
                // exception text.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IOperationInOutProperty document = UdoFactoryClass.CreateDocument("", ObjectTypes.ptOperationInOutProperty) as IOperationInOutProperty;
            (document as UIUDOBean).LoadFromForm(form);
            (document as UIUDOBean).LoadToForm(form);

            // In view mode the form is left alone, so neither its mode nor the item's editability
            // changes.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                // Any other mode is reset to OK after LoadToForm has written the document's values
                // back.
                form.Mode = BoFormMode.fm_OK_MODE;

                // The oprCodBox item is editable only while the loaded document can still be
                // deleted.
                if (!document.CanDelete())
                {
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from this one form type reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }
    }
}
