/*
 * Handles data events for one operation-property form type. Before add and update, a fresh object
 * from the factory is filled from the form, and its LoadToFormBeforeAdd or LoadToFormBeforeUpdate
 * result decides whether the event goes on; an exception shows a translated status-bar error and
 * stops the event. Before delete, the form is frozen while CanDelete is checked. After load, the
 * object is written back to the form and, outside view mode, the code field's editability follows
 * CanDelete.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationProperty;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    /// <summary>
    /// This string is the same one HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OperationProp")]
    class OperationPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationPropertyDataEventHandler()
        {
        }

        /// <summary>
        /// Each event builds its own object, so no state carries over between events.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var UDOBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationProperty) as IOperationProperty;
            (UDOBean as UIUDOBean).LoadFromForm(form);
            try
            {
                // The boolean from LoadToFormBeforeAdd becomes the bubble flag: true lets the add
                // go on, false stops it.
                SetBubbleEvent((UDOBean as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception ex)
            {

                // An exception here is reported and cancels the add.
                ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// The add-after and update-after hooks do nothing.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var UDOBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationProperty) as IOperationProperty;
            (UDOBean as UIUDOBean).LoadFromForm(form);
            try
            {
                SetBubbleEvent((UDOBean as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (System.Exception ex)
            {

                // This mirrors the add path but uses the update message key.
                ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The delete path reads the active form, not businessObjectInfo.CurrentForm as the
            // other handlers do.
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            IOperationProperty UDOBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationProperty);
            try
            {
                // The finally block unfreezes the form even when LoadFromForm or CanDelete throws.
                form.Freeze(true);
                (UDOBean as UIUDOBean).LoadFromForm(form);
                if (!UDOBean.CanDelete())
                {
                    // The reason passed along with the cancel is the object's own
                    // ErrorDescription.
                    SetBubbleEvent(false, UDOBean.ErrorDescription);
                }
            }
            catch (System.Exception ex)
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
            var UDOBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationProperty) as IOperationProperty;
            (UDOBean as UIUDOBean).LoadFromForm(form);
            (UDOBean as UIUDOBean).LoadToForm(form);

            // A form in view mode keeps its mode and field settings.
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                if (!UDOBean.CanDelete())
                {
                    // If the record may not be deleted, oprCodBox is made non-editable. The else
                    // branch makes it editable again, so a lock from an earlier record does not
                    // remain.
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(
                    SAPbouiCOM.BoAutoManagedAttr.ama_Editable,
                    1,
                    SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(
                    SAPbouiCOM.BoAutoManagedAttr.ama_Editable,
                    1,
                    SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                }
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // C# string equality is ordinal and case-sensitive, so only an exact FormTypeEx match
            // is handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp";
        }
    }
}
