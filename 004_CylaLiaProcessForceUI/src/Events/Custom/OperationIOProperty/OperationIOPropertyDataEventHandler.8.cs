/*
 * Checks data events for one user-defined form type and cancels them when needed. Each handler
 * builds a new operation input/output property bean from the factory, fills it from the form, and
 * asks it whether the add, update or delete may go on. Its answer goes to SetBubbleEvent, where
 * false cancels the event. No state is kept between events. After a load, the bean writes its
 * values back and decides whether the operation code box stays editable.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    /// <summary>
    /// The same form-type string is the one HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    class OperationIOPropertyDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // The bean is filled from the form's current values, not read from the database.
            var ioProperty = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationIOProperty) as API.Documents.OperationInOutProperty.IOperationInOutProperty;
            (ioProperty as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // The bubble flag comes from the bean's pre-add result; if that call throws, the
                // error goes to the status bar and the add is cancelled.
                this.SetBubbleEvent((ioProperty as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception e)
            {

                // The message is the translated add-error prefix, a colon, then the exception
                // text, shown briefly as an error.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);

            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var ioProperty = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationIOProperty) as API.Documents.OperationInOutProperty.IOperationInOutProperty;
            (ioProperty as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // Same pattern as add: a thrown exception is shown in the status bar and the
                // update is cancelled.
                this.SetBubbleEvent((ioProperty as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (System.Exception e)
            {

                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);

            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Delete takes the application's active form instead of
            // businessObjectInfo.CurrentForm.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            API.Documents.OperationInOutProperty.IOperationInOutProperty ioProperty = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationIOProperty);
            try
            {
                // The form is frozen while it is read, and the finally block unfreezes it on every
                // path, including both early returns.
                form.Freeze(true);
                (ioProperty as API.Core.UIUDOBean).LoadFromForm(form);
                if (!ioProperty.CanDelete())
                {
                    // A refused delete is cancelled with the bean's own ErrorDescription as the
                    // message.
                    this.SetBubbleEvent(false, ioProperty.ErrorDescription);
                    return;
                }
            }
            catch (System.Exception e)
            {
                // Any exception while loading or checking also cancels the delete, using the
                // exception text.
                this.SetBubbleEvent(false, e.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var ioProperty = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationIOProperty) as API.Documents.OperationInOutProperty.IOperationInOutProperty;
            (ioProperty as API.Core.UIUDOBean).LoadFromForm(form);
            (ioProperty as API.Core.UIUDOBean).LoadToForm(form);
            // View mode is left as it is; in any other mode the form is reset to OK mode after the
            // load.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE;
                // The operation code box is editable only when the record could still be deleted.
                // If CanDelete returns false, that field is locked.
                if (!ioProperty.CanDelete())
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                else
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);

            }

        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This returns true only when the form's FormTypeEx equals the exact string, so other
            // forms' data events are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";


        }
    }
}
