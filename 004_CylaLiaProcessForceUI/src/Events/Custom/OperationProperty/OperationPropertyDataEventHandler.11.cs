/*
 * Handles SAP Business One form data events for the form type "DORBEFEN_OperationProp" by creating
 * a fresh operation property document each time and loading it from the current form. Before add
 * and update, the document's own pre-save load returns the bubble-event result, and any exception
 * cancels the action and shows a translated status-bar error. Before delete, the document's
 * CanDelete check can block the deletion with its error text. After load, the form is refreshed
 * from the document, and the code field is locked or unlocked depending on CanDelete. The handler
 * keeps no state between events.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationProperty;
using CylaLia.ProcessForce.UI.Logging;
using NLog;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    /// <summary>
    /// The attribute registers the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OperationProp")]
    class OperationPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationPropertyDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // The factory is given an empty code, so the document's contents come only from the
            // LoadFromForm call that follows.
            IOperationProperty oprDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationProperty) as IOperationProperty;
            (oprDocument as API.Core.UIUDOBean).LoadFromForm(form);
            
            try
            {
                // The result of the pre-add load decides whether the add goes ahead; if it throws,
                // the error goes to the status bar and the add is blocked.
                SetBubbleEvent((oprDocument as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception exc)
            {
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {exc.Message}",
                    SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IOperationProperty oprDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationProperty) as IOperationProperty;
            (oprDocument as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // Same pattern as the add path: the bool from the pre-update load is passed
                // straight to SetBubbleEvent, so false cancels the update.
                SetBubbleEvent((oprDocument as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception exc)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {exc.Message}",
                    SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                // Cancelling here happens after the status-bar message, so the user sees why the
                // update failed.
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
         
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This takes the active form, not businessObjectInfo.CurrentForm as the other handlers
            // do.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            IOperationProperty oprDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationProperty);
            try
            {
                // The form is frozen while the document reads from it, and the finally block
                // unfreezes it on success, refusal or exception.
                form.Freeze(true);
                (oprDocument as API.Core.UIUDOBean).LoadFromForm(form);
                if (!oprDocument.CanDelete())
                {
                    // The document's own ErrorDescription is passed as the reason the delete was
                    // cancelled.
                    SetBubbleEvent(false, oprDocument.ErrorDescription);
                }
            }
            catch (Exception exc)
            {
                // Exception text is passed the same way, so a failed check also blocks the delete.
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IOperationProperty oprDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationProperty) as IOperationProperty;
            (oprDocument as API.Core.UIUDOBean).LoadFromForm(form);
            (oprDocument as API.Core.UIUDOBean).LoadToForm(form);
            // View mode is left unchanged, so a read-only form never gets OK mode or an
            // editability change.
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                // Mode is set to OK after LoadToForm, so the load does not leave the form looking
                // modified.
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                if (!oprDocument.CanDelete())
                {
                    // A record that cannot be deleted also has its code field made non-editable,
                    // so its code cannot be changed.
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
            // Only events whose FormTypeEx exactly matches this string are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp";
        }

    }
}
