/*
 * Validates add, update and delete data events for "DORBEFEN_OIOP_CODE" forms through an operation
 * in/out property document, and refreshes the form after load. Each handler asks the factory for a
 * fresh document and fills it from the form. For add and update, the document's before-add or
 * before-update result decides whether the event continues. Delete is cancelled when the document
 * reports it cannot be deleted, and load refreshes the form and sets whether the operation code
 * box is editable. The after-add and after-update handlers do nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    internal class OperationIOPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationIOPropertyDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // LoadFromForm runs before the try block, so an exception while reading the form is
            // not caught by this handler.
            IOperationInOutProperty document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
            (document as UIUDOBean).LoadFromForm(form);
            try
            {
                // The boolean returned by LoadToFormBeforeAdd becomes the bubble decision, so
                // false stops the add.
                SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                // On an exception the error is shown and the add is cancelled.
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);

            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IOperationInOutProperty document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
            (document as UIUDOBean).LoadFromForm(form);
            try
            {
                // A false result from LoadToFormBeforeUpdate cancels the update in the same way.
                SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                // As with add, an exception here is shown on the status bar and cancels the update.
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, delete reads the application's active form instead of
            // businessObjectInfo.CurrentForm.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            IOperationInOutProperty document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty);
            try
            {
                // Freezing suspends repaints while the document loads, and the finally block
                // unfreezes the form even after the early return or an exception.
                form.Freeze(true);
                (document as UIUDOBean).LoadFromForm(form);
                if (!document.CanDelete())
                {
                    // The cancel carries the document's ErrorDescription as its message.
                    SetBubbleEvent(false, document.ErrorDescription);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Here an exception cancels the delete and passes its message to SetBubbleEvent
                // instead of writing to the status bar.
                SetBubbleEvent(false, ex.Message);

            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IOperationInOutProperty document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
            (document as UIUDOBean).LoadFromForm(form);
            (document as UIUDOBean).LoadToForm(form);
            // A form in view mode is left as loaded; any other mode is set to OK mode after the
            // reload.
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                // The operation code box is made editable when CanDelete returns true and
                // read-only otherwise.
                if (document.CanDelete())
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                else
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);


            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String == compares ordinally, so the form type must match exactly, including case.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }
    }
}
