/*
 * Handles data events for forms of type "DORBEFEN_OperationProp". Each handler builds a new
 * operation property document from the factory and fills it from the form. Before an add or
 * update, the document writes back to the form, and its result decides whether the action goes
 * ahead. Before a delete, CanDelete makes that decision. After a load, the form is put in OK mode
 * and the code box is editable only if CanDelete allows it.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.OperationProperty;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    /// <summary>
    /// The event name in the attribute matches the form type checked in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_OperationProp")]
    class OperationPropertyDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            IOperationProperty Document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cCT_OperationProperty) as IOperationProperty;

            (Document as UIUDOBean).LoadFromForm(currentForm);

            try
            {
                // The boolean from LoadToFormBeforeAdd becomes the bubble flag, so a false result
                // cancels the add. LoadFromForm runs before the try, so an exception it throws is
                // not caught here.
                SetBubbleEvent((Document as UIUDOBean).LoadToFormBeforeAdd(currentForm));
            }
            catch (Exception ex)
            {
                // On an exception the status bar reports the error and the add is cancelled.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message),
                    SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }

        }
        /// <summary>
        /// Nothing runs after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            IOperationProperty Document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cCT_OperationProperty) as IOperationProperty;

            (Document as UIUDOBean).LoadFromForm(currentForm);

            try
            {
                SetBubbleEvent((Document as UIUDOBean).LoadToFormBeforeUpdate(currentForm));
            }
            catch (Exception ex)
            {
                // Mirrors the add path but uses the update error message key, and the update is
                // cancelled.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message),
                    SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Nothing runs after a successful update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            // Uses the application's active form rather than the form carried by
            // businessObjectInfo.
            SAPbouiCOM.Form currentForm = ConnectionHolder.Application.Forms.ActiveForm;
            IOperationProperty Document = (dynamic)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cCT_OperationProperty);

            try
            {
                // The form stays frozen while it is read, and the finally block unfreezes it even
                // if reading or CanDelete throws.
                currentForm.Freeze(true);
                (Document as UIUDOBean).LoadFromForm(currentForm);
                // When deletion is refused, the document's ErrorDescription is shown as the reason
                // for cancelling.
                if (!Document.CanDelete())
                    SetBubbleEvent(false, Document.ErrorDescription);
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
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;

            IOperationProperty Document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cCT_OperationProperty) as IOperationProperty;

            (Document as UIUDOBean).LoadFromForm(currentForm);

            (Document as UIUDOBean).LoadToForm(currentForm);

            // In view mode the form keeps its mode and field settings after being reloaded.
            if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                // Resets the form to OK mode after LoadToForm has written into it.
                currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

                // A property that cannot be deleted keeps its code field read-only, and one that
                // can be deleted gets an editable field.
                if (!Document.CanDelete())
                {
                    currentForm.Items.Item("oprCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                    return;
                }
                
                currentForm.Items.Item("oprCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
            }



        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events from any other form type are not routed to this handler.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp");
        }
    }
}
