/*
 * Handles SAP Business One data events for the operation in/out property form, creating a fresh
 * document through the factory on each event and working with it as a UI bean. Before add and
 * update, the bean is filled from the event's form and its check result decides whether the event
 * goes on, with any exception shown on the status bar. Before delete, it freezes the active form
 * while the bean is loaded and asked whether it can be deleted. After load, it writes the bean
 * back to the form and, outside view mode, sets OK mode and locks or unlocks the operation code
 * field to match the delete check. HandleEvent limits all of this to one form type.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    internal class OperationIOPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationIOPropertyDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IOperationInOutProperty obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationIOProperty) as IOperationInOutProperty;
            ((UIUDOBean)obj).LoadFromForm(form);
            try
            {
                // The bean's check result decides whether the add goes on. An exception shows
                // a status bar error and stops the add.
                base.SetBubbleEvent(((UIUDOBean)obj).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                // The message is the translated add-error prefix, a colon, then the exception
                // text, shown briefly as an error.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                // Turning bubbling off after reporting is what cancels the add.
                base.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IOperationInOutProperty obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationIOProperty) as IOperationInOutProperty;
            ((UIUDOBean)obj).LoadFromForm(form);
            try
            {
                // Same rule as for add: the check result drives bubbling, and an exception
                // reports an error and stops the update.
                base.SetBubbleEvent(((UIUDOBean)obj).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                base.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one reads the active form instead of the event's
            // form.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            IOperationInOutProperty obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationIOProperty);
            try
            {
                // The finally block unfreezes the form on every path, including when loading or
                // the delete check throws.
                form.Freeze(true);
                ((UIUDOBean)obj).LoadFromForm(form);
                if (!((IUDOBean)obj).CanDelete())
                {
                    // The bean's error text goes with the refusal; when CanDelete passes, bubbling
                    // is left as it was.
                    base.SetBubbleEvent(false, ((IUDOBean)obj).ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IOperationInOutProperty obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationIOProperty) as IOperationInOutProperty;
            ((UIUDOBean)obj).LoadFromForm(form);
            ((UIUDOBean)obj).LoadToForm(form);
            // Forms in view mode keep their mode and field settings.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                // Setting OK mode after writing the bean back makes the loaded form start out with
                // no pending changes.
                form.Mode = BoFormMode.fm_OK_MODE;
                if (!((IUDOBean)obj).CanDelete())
                {
                    // A record that cannot be deleted also gets its operation code field locked,
                    // so the code cannot be edited.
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
            // Only events from forms of type DORBEFEN_OIOP_CODE are handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }
    }
}
