/*
 * Validates and loads records of the operation in/out property form by handing form data to a
 * document object. Each handler builds a new document from the factory and fills it from the form
 * with LoadFromForm. Add and update let the document decide whether SAP goes on with the event,
 * and delete asks it whether the record may be removed. On load, the data is written back to the
 * form and the form's mode and field editability are set. No state is kept between events.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    /// <summary>
    /// Uses the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    class OperationIOPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationIOPropertyDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IOperationInOutProperty document = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
            (document as UIUDOBean).LoadFromForm(form);
            try
            {
                // The document's result decides whether the add goes ahead, and false cancels it.
                SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                // An exception writes to the status bar and cancels the add.
                ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IOperationInOutProperty document = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
            (document as UIUDOBean).LoadFromForm(form);
            try
            {
                // Mirrors the add path, returning the update check's result as the bubble flag.
                SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                // Reports the failure under the update error message and then cancels the update.
                ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the active form instead of businessObjectInfo.CurrentForm, unlike the other
            // handlers.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            IOperationInOutProperty document = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.OperationInOutProperty);
            try
            {
                // The freeze is lifted in finally, so the form is unfrozen even when loading or
                // CanDelete throws.
                form.Freeze(true);
                (document as UIUDOBean).LoadFromForm(form);

                if (!document.CanDelete())
                {
                    // Cancels the delete and passes on the document's own error description as the
                    // message.
                    SetBubbleEvent(false, document.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the delete, with its message shown in place of the
                // document's error.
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
            IOperationInOutProperty document = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
            (document as UIUDOBean).LoadFromForm(form);
            (document as UIUDOBean).LoadToForm(form);

            // In view mode the form's mode and editability are left as they are.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                // Sets OK mode after LoadToForm has written the values back, so the loaded record
                // is shown as unchanged.
                form.Mode = BoFormMode.fm_OK_MODE;
                // A record that cannot be deleted keeps its oprCodBox item locked, and any other
                // record makes it editable again.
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
            // Only events from this form type are routed to this handler.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }
    }
}
