/*
 * Handles the data events of the operation properties form. The add, update, delete and load
 * handlers build a new operation-properties document from the factory and fill it from the current
 * form. For add and update, the document's boolean result is passed to SetBubbleEvent, so it
 * decides whether the action goes through. For delete, the document's CanDelete check decides.
 * After a load, the document refreshes the form, switches it to OK mode unless it is in view mode,
 * and sets whether the code field can be edited.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using System;
using SAPbouiCOM;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    /// <summary>
    /// This form type string is the same one HandleEvent compares against, so both must change
    /// together.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OperationProp")]
    internal class OperationPropertyDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public OperationPropertyDataEventHandler() { }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // The document is loaded from the form before the try block, so an exception from
            // creating or loading it is not caught by the handler below.
            var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pfcOperation_Properties) as API.Documents.OperationProperty.IOperationProperty;
            (udo as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // The validation result decides whether the add goes ahead. If it throws, the
                // error is shown in the status bar and the add is cancelled.
                SetBubbleEvent((udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception e)
            {
                // The status bar shows the translated add-error text, a colon and the exception
                // message, for example "<translated text>: <exception message>", as a short error
                // message.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}",  CylaLia.Core.Translations.Translation.GetTranslatedMessage( "DORBEFEN_AddError"), e.Message),BoMessageTime.bmt_Short,BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Nothing is done after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pfcOperation_Properties) as API.Documents.OperationProperty.IOperationProperty;
            (udo as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                SetBubbleEvent((udo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception e)
            {
                // This uses the update-error text but is otherwise the same as the add error
                // message.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"),e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Nothing is done after a successful update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Delete takes the application's active form instead of
            // businessObjectInfo.CurrentForm.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            API.Documents.OperationProperty.IOperationProperty udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pfcOperation_Properties);
            try
            {
                // Redraw is frozen while the document loads, and the finally block unfreezes the
                // form even if loading or CanDelete throws.
                form.Freeze(true);
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // When deletion is allowed, the bubble flag is not changed, so the delete
                // continues as it would by default.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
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
            var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pfcOperation_Properties) as API.Documents.OperationProperty.IOperationProperty;
            (udo as API.Core.UIUDOBean).LoadFromForm(form);
            (udo as API.Core.UIUDOBean).LoadToForm(form);
            // In view mode the form's mode and the code field's editability stay as they are.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE;
                // The operation code can be edited only while the record is still deletable, and
                // it is locked as soon as CanDelete returns false.
                if (!udo.CanDelete())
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
            // Handles only events from forms of type DORBEFEN_OperationProp.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp";
        }
    }
}
