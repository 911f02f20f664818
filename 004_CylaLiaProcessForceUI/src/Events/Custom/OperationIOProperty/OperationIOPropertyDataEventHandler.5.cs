/*
 * Handles data events on DORBEFEN_OIOP_CODE forms. Before add or update, a new document is filled
 * from the form and its check decides whether the action goes ahead. Before delete, the document
 * decides whether deletion is allowed. After load, the form is refreshed and the "oprCodBox" field
 * is locked or unlocked. Each handler creates its own document through UdoFactoryClass, so no
 * state carries over between events.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using CylaLia.ProcessForce.UI.Common;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    /// <summary>
    /// The attribute registers this handler for the form type, and HandleEvent applies the same
    /// type check again.
    /// </summary>
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    class OperationIOPropertyDataEventHandler : ApplicationDataEvent
    {
        #region Public methods and operators

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            // The document is filled from the form before the check runs, so the check sees the
            // values currently on the form. LoadFromForm sits outside the try block, so an
            // exception it throws is not caught by this handler.
            var operationIOProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIOP) as IOperationInOutProperty;
            (operationIOProperty as UIUDOBean).LoadFromForm(currentForm);
            try
            {
                // The bubble result comes from the add check, so a failed check stops the add. An
                // exception is shown on the status bar and also stops the add.
                SetBubbleEvent((operationIOProperty as UIUDOBean).LoadToFormBeforeAdd(currentForm));
            }
            catch (Exception ex)
            {
                // The message is the translated add-error prefix followed by the exception text.
                Connection.ConnectionHolder.Application.StatusBar.SetText(
                    string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }

        }

        /// <summary>
        /// Nothing extra is done once the add has gone through.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            var operationIOProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIOP) as IOperationInOutProperty;
            (operationIOProperty as UIUDOBean).LoadFromForm(currentForm);
            try
            {
                // Works like the add path: the update check decides the bubble result, and an
                // exception is shown to the user and cancels the update here.
                SetBubbleEvent((operationIOProperty as UIUDOBean).LoadToFormBeforeUpdate(currentForm));
            }
            catch (Exception ex)
            {
                Connection.ConnectionHolder.Application.StatusBar.SetText(
                    string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one takes the application's active form rather than
            // businessObjectInfo.CurrentForm.
            var currentForm = Connection.ConnectionHolder.Application.Forms.ActiveForm;
            IOperationInOutProperty operationIOProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIOP);
            try
            {
                // The form is frozen while its data is read, and the finally block unfreezes it
                // whether the check passes, fails or throws.
                currentForm.Freeze(true);
                (operationIOProperty as UIUDOBean).LoadFromForm(currentForm);
                // The bubble result is set only when deletion is refused, using the document's
                // ErrorDescription as the message. When CanDelete returns true, the bubble result
                // is left unchanged.
                if (!operationIOProperty.CanDelete())
                    SetBubbleEvent(false, operationIOProperty.ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                currentForm.Freeze(false);
            }

        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            var operationIOProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIOP) as IOperationInOutProperty;
            (operationIOProperty as UIUDOBean).LoadFromForm(currentForm);
            (operationIOProperty as UIUDOBean).LoadToForm(currentForm);
            // A form in view mode keeps its mode and its field settings. Any other mode is reset
            // to OK mode so the freshly loaded record counts as unchanged.
            if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
            {
                currentForm.Mode = BoFormMode.fm_OK_MODE;
                // When the document refuses deletion, the "oprCodBox" item is made non-editable
                // for mode flag 1. When deletion is allowed, it becomes editable again.
                if (!operationIOProperty.CanDelete())
                {
                    currentForm.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                }
                else
                    currentForm.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
            }

        }

        /// <summary>
        /// Returns true only when FormTypeEx matches exactly; any other form type is passed over.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_OIOP_CODE are handled, matching the EnableEvent attribute.
            var isThis = businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
            return isThis;
        }
        #endregion
    }
}
