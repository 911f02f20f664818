/*
 * Handles SAP Business One data events for forms of type "DORBEFEN_OIOP_CODE", which HandleEvent
 * checks. Each handler builds a fresh operation in/out property document from the form through the
 * factory, so no state is kept between events. Before add or update, the document's result decides
 * whether the action goes ahead. Before delete, CanDelete decides. After load, the form is
 * refilled and the operation code field is locked when deletion is not allowed. The after add and
 * after update handlers do nothing.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    internal class OperationIOPropertyDataEventHandler: ApplicationDataEvent
    {
        public OperationIOPropertyDataEventHandler()
        {

        }


        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            var bean = UdoFactoryClass.CreateDocument("", ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
            (bean as UIUDOBean).LoadFromForm(frm);
            // A failed check returns false and cancels the add. An exception shows a status
            // bar error and also cancels the add.
            try { SetBubbleEvent((bean as UIUDOBean).LoadToFormBeforeAdd(frm)); }
            catch (Exception ex)
            {
                // The status bar text is the translated add error followed by a colon and the
                // exception message.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}",
CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            var bean = UdoFactoryClass.CreateDocument("", ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
            (bean as UIUDOBean).LoadFromForm(frm);
            // As with add, a false result cancels the update, and an exception shows the
            // translated update error and cancels it too.
            try { SetBubbleEvent((bean as UIUDOBean).LoadToFormBeforeUpdate(frm)); }
            catch (Exception ex)
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}",
CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one takes the active form rather than
            // businessObjectInfo.CurrentForm.
            var frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            IOperationInOutProperty bean = UdoFactoryClass.CreateDocument("", ObjectTypes.OperationInOutProperty);
            try
            {
                // Freezing stops the form from redrawing while the document loads; the finally
                // block unfreezes it even when loading throws.
                frm.Freeze(true);
                (bean as UIUDOBean).LoadFromForm(frm);
                // When deletion is refused, the document's ErrorDescription is passed along with
                // the cancel.
                if (!bean.CanDelete())
                    SetBubbleEvent(false, bean.ErrorDescription);

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            var bean = UdoFactoryClass.CreateDocument("", ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
            (bean as UIUDOBean).LoadFromForm(frm);
            (bean as UIUDOBean).LoadToForm(frm);
            // View mode is left as it is; the mode and editability changes below happen only in
            // other modes.
            if (frm.Mode != BoFormMode.fm_VIEW_MODE)
            {
                // OK mode marks the freshly reloaded record as having no pending changes.
                frm.Mode = BoFormMode.fm_OK_MODE;
                if (!bean.CanDelete())
                {
                    // A record that cannot be deleted keeps its operation code box non-editable,
                    // and one that can be deleted has it editable again.
                    frm.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    frm.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive match, so every other form type is ignored by this handler.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }
    }
}
