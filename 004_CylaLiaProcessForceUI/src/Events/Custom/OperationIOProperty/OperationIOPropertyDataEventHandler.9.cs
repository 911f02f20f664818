/*
 * Runs the save, delete and load checks for forms of type DORBEFEN_OIOP_CODE, as HandleEvent
 * decides. Each handler creates a new operation in/out property document from the factory and
 * fills it from the form. Before add or update, the document's own check returns a bool, and that
 * bool lets the event go ahead or stops it. Before delete, the document's CanDelete result does
 * the same. After load, the form is refreshed, and the operation code field is locked or unlocked
 * depending on whether the record can be deleted. No state is kept between events.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    internal class OperationIOPropertyDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var businessObject = businessObjectInfo.CurrentForm;
            // The document is filled from the form before anything else, so LoadToFormBeforeAdd
            // checks the values the user entered.
            var data = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationIOProperty) as IOperationInOutProperty;
            (data as UIUDOBean).LoadFromForm(businessObject);
            // Only the validation call is guarded; a failure shows the error in the status bar and
            // blocks the add.
            try
            {
                // The returned bool becomes the bubble flag, and false cancels the add.
                SetBubbleEvent((data as UIUDOBean).LoadToFormBeforeAdd(businessObject));
            }
            catch (System.Exception ex)
            {
                // Any exception cancels the add, and the status bar shows the translated AddError
                // text followed by the exception message.
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var businessObject = businessObjectInfo.CurrentForm;
            // This follows the same steps as the add check, with LoadToFormBeforeUpdate and the
            // UpdateError message key.
            var data = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationIOProperty) as IOperationInOutProperty;
            (data as UIUDOBean).LoadFromForm(businessObject);
            try
            {
                SetBubbleEvent((data as UIUDOBean).LoadToFormBeforeUpdate(businessObject));
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one reads the application's active form instead of
            // businessObjectInfo.CurrentForm.
            var businessObject = ConnectionHolder.Application.Forms.ActiveForm;
            IOperationInOutProperty data = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationIOProperty);
            try
            {
                // The form stays frozen while it is read, and the finally block unfreezes it even
                // when loading or CanDelete throws.
                businessObject.Freeze(true);
                (data as UIUDOBean).LoadFromForm(businessObject);
                // A false result cancels the delete and passes the document's ErrorDescription as
                // the message.
                if (!data.CanDelete())
                    SetBubbleEvent(false, data.ErrorDescription);
            }
            catch (System.Exception ex)
            {
                // An exception also cancels the delete, using the exception text as the message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                businessObject.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var businessObject = businessObjectInfo.CurrentForm;
            var data = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationIOProperty) as IOperationInOutProperty;
            (data as UIUDOBean).LoadFromForm(businessObject);
            (data as UIUDOBean).LoadToForm(businessObject);
            // Forms in view mode are left untouched. Any other mode is set to OK after LoadToForm
            // has written to the form.
            if (businessObject.Mode != BoFormMode.fm_VIEW_MODE)
            {
                businessObject.Mode = BoFormMode.fm_OK_MODE;
                // oprCodBox is made non-editable for mode mask 1 when the record cannot be
                // deleted, and editable when it can.
                if (!data.CanDelete())
                {
                    businessObject.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    businessObject.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Restricts this handler to forms of type DORBEFEN_OIOP_CODE, the same type named in
            // EnableEvent.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }
    }
}
