/*
 * Handles the data events of operation property forms. Before an add or update, each handler gets
 * a new document from the factory, fills it from the form and lets the document's before-add or
 * before-update step decide whether the action goes ahead. Before a delete, the document's
 * CanDelete check decides. After a load, the document writes itself back to the form and sets
 * whether "oprCodBox" is editable in OK mode. Each handler builds its own document, so no state
 * passes between calls. HandleEvent limits all of this to forms with the matching FormTypeEx.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OperationProp")]
    internal class OperationPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationPropertyDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // LoadFromForm runs before the try, so an exception while reading the form is not
            // caught by this handler.
            var operationProp = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationProperty) as API.Documents.OperationProperty.IOperationProperty;
            (operationProp as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // The bean's result decides whether the add goes ahead; when it throws, the error
                // reaches the status bar and the add is cancelled.
                SetBubbleEvent((operationProp as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception e)
            {
                // The message joins a translated prefix with the exception text and shows briefly
                // as an error.
                ConnectionHolder.Application.StatusBar.SetText(
                    $"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // As in the add handler, reading the form happens outside the try.
            var operationProp = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationProperty) as API.Documents.OperationProperty.IOperationProperty;
            (operationProp as API.Core.UIUDOBean).LoadFromForm(form);

            try
            {
                // Same rule as for add: the validation result controls the update, and an
                // exception is reported on the status bar and cancels the update.
                SetBubbleEvent((operationProp as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (System.Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText(
                    $"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler takes the application's active form rather than
            // businessObjectInfo.CurrentForm.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            API.Documents.OperationProperty.IOperationProperty documentOperationProperty =
                    (API.Documents.OperationProperty.IOperationProperty)
                        UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationProperty);
            try
            {
                // Freezing happens inside the try so that the finally block unfreezes the form
                // even when loading or the delete check throws.
                form.Freeze(true);

                (documentOperationProperty as API.Core.UIUDOBean).LoadFromForm(form);
                // Only a failed check cancels the delete, and the document's ErrorDescription
                // becomes the message. A passing check leaves the bubble setting untouched.
                if (!documentOperationProperty.CanDelete())
                    SetBubbleEvent(false, documentOperationProperty.ErrorDescription);
            }
            catch (System.Exception e)
            {
                // Any exception cancels the delete and passes its message on.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var operationProp = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationProperty) as API.Documents.OperationProperty.IOperationProperty;

            (operationProp as API.Core.UIUDOBean).LoadFromForm(form);
            (operationProp as API.Core.UIUDOBean).LoadToForm(form);

            // In view mode the form keeps its mode and the code field's setting is left as it was.
            if(form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                // Once the values are written back, the form is put into OK mode before the
                // editability of the code field is chosen.
                form.Mode = BoFormMode.fm_OK_MODE;
                // If the property cannot be deleted, its code is locked in OK mode; if deletion is
                // allowed, the code stays editable in that mode.
                if(!operationProp.CanDelete())
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(
                            BoAutoManagedAttr.ama_Editable,
                            (int)BoAutoFormMode.afm_Ok,
                            BoModeVisualBehavior.mvb_False);
                else
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(
                            BoAutoManagedAttr.ama_Editable,
                            (int)BoAutoFormMode.afm_Ok,
                            BoModeVisualBehavior.mvb_True);

            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events from any other form type are not handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp";
        }
    }
}
