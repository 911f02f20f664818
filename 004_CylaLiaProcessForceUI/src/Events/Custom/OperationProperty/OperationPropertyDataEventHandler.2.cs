/*
 * Handles data events for the operation-property form, checking add, update and delete through a
 * document object before they go ahead, and refreshing the form after a load. Each handler gets a
 * new operation-property document from the factory and fills it from the form with LoadFromForm.
 * It then asks that document to validate or to write back to the form. Results go to
 * SetBubbleEvent, where false cancels the event. HandleEvent limits all of this to forms whose
 * type matches the EnableEvent name.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationProperty;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    /// <summary>
    /// This form type must stay identical to the string compared in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_OperationProp")]
    [Log]
    internal class OperationPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationPropertyDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // A fresh document is built for each event, so no state carries over between events.
            // LoadFromForm runs before the try, so only failures from LoadToFormBeforeAdd reach
            // the catch below.
            IOperationProperty op = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationProperty) as IOperationProperty;
            (op as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // The bean's result decides whether the add goes ahead. If it throws, the error is
                // shown in the status bar and the add is stopped.
                SetBubbleEvent((op as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception exception)
            {
                // The message is the translated add-error prefix followed by the exception text.
                ConnectionHolder.Application.StatusBar.SetText($"{Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {exception.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // As with add, LoadFromForm sits outside the try; only LoadToFormBeforeUpdate is
            // guarded.
            IOperationProperty op = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationProperty) as IOperationProperty;
            (op as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // As with add, the update proceeds or stops on the bean's result, and an exception
                // produces a status-bar message and stops the update.
                SetBubbleEvent((op as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception exception)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {exception.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Delete reads the application's active form rather than
            // businessObjectInfo.CurrentForm.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            IOperationProperty op = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationProperty);
            try
            {
                // Freezing stops redraw while the form is read. The finally block unfreezes it on
                // every path, including when an exception is thrown.
                form.Freeze(true);
                (op as API.Core.UIUDOBean).LoadFromForm(form);
                // When deletion is refused, the document's ErrorDescription becomes the message
                // shown with the cancelled event.
                if (!op.CanDelete())
                {
                    SetBubbleEvent(false, op.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading or checking also cancels the delete and passes the
                // exception message on.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Loading from the form and then writing back lets the document fill in form content
            // derived from the stored record.
            var form = businessObjectInfo.CurrentForm;
            IOperationProperty op = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationProperty) as IOperationProperty;
            (op as API.Core.UIUDOBean).LoadFromForm(form);
            (op as API.Core.UIUDOBean).LoadToForm(form);

            // View mode is left alone. In any other mode, the form is set to OK mode so the
            // freshly loaded record counts as unchanged.
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                if (!op.CanDelete())
                {
                    // The operation code box stays editable only while the record can still be
                    // deleted. This is checked with the same CanDelete rule the delete handler
                    // uses.
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                }
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so other form types are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp";
        }
    }
}
