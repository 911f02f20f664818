/*
 * Runs validation for one form type's data events in the SAP Business One UI before records are
 * added, updated or deleted, and adjusts the form after a record loads. Each handler gets a fresh
 * document from the factory, fills it from the form and lets the document's checks decide the
 * result. Add and update pass the check's result to SetBubbleEvent. Delete cancels when CanDelete
 * is false. Any exception cancels the action. HandleEvent limits all of this to forms whose
 * FormTypeEx matches the string in EnableEvent.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Translations;
namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    /// <summary>
    /// This string and the FormTypeEx compared in HandleEvent are the same, so a change to one
    /// needs the same change to the other.
    /// </summary>
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    class OperationIOPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationIOPropertyDataEventHandler()
        {
        }
        /// <summary>
        /// A new document is built for each add, so no state carries over from an earlier event.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            var oDoc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.OperationIOProperty) as CylaLia.ProcessForce.API.Documents.OperationInOutProperty.IOperationInOutProperty;
            (oDoc as UIUDOBean).LoadFromForm(form);
            try
            {
                // The result of the add check decides whether the add proceeds. If the check
                // throws, a status bar error is shown and the add is cancelled.
                SetBubbleEvent((oDoc as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception e)
            {
                // The status bar text is the translated prefix, a colon, then the exception text.
                // For example, a prefix "Add failed" and an exception "Code missing" show as "Add
                // failed: Code missing".
                Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Mirrors OnFormDataAddBefore but calls the update check and uses the update error
        /// message.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            var oDoc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.OperationIOProperty) as CylaLia.ProcessForce.API.Documents.OperationInOutProperty.IOperationInOutProperty;
            (oDoc as UIUDOBean).LoadFromForm(form);
            try
            {
                // The same rule applies to update: a thrown check reports on the status bar and cancels the update.
                SetBubbleEvent((oDoc as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (System.Exception e)
            {
                Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the application's active form instead of businessObjectInfo.CurrentForm,
            // unlike the other handlers.
            SAPbouiCOM.Form form = Connection.ConnectionHolder.Application.Forms.ActiveForm;
            CylaLia.ProcessForce.API.Documents.OperationInOutProperty.IOperationInOutProperty oDoc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.OperationIOProperty);
            try
            {
                // The freeze is inside try so that finally always unfreezes the form, even when
                // LoadFromForm or CanDelete throws.
                form.Freeze(true);
                (oDoc as UIUDOBean).LoadFromForm(form);
                if (!oDoc.CanDelete())
                {
                    // The document's own ErrorDescription is the message that goes with the
                    // cancel.
                    SetBubbleEvent(false, oDoc.ErrorDescription);
                }
            }
            catch (System.Exception e)
            {
                // A thrown exception also cancels the delete, using the exception text as the
                // message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            var oDoc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.OperationIOProperty) as CylaLia.ProcessForce.API.Documents.OperationInOutProperty.IOperationInOutProperty;
            (oDoc as UIUDOBean).LoadFromForm(form);
            (oDoc as UIUDOBean).LoadToForm(form);
            // In view mode neither the mode nor the field's editability changes. Other modes are
            // set to OK right after loading.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE;
                // oprCodBox can be edited for mode flag 1 only when the loaded record passes
                // CanDelete. Otherwise it is locked.
                if (!oDoc.CanDelete())
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                else
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returning false here keeps every handler above from running for other form types.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }
    }
}
