namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.Translations;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;

    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_OIOP_CODE")]
    class OperationIOPropertyDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var oper = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
            (oper as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // The bubble flag takes the result of the pre-add check, so a false result cancels
                // the add. If the check throws, the add is also cancelled and the error goes
                // to the status bar.
                SetBubbleEvent((oper as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(
                    $"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}",
                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var oper = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
            (oper as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // This works the same way as the add check: a false result cancels the update, and
                // an exception is reported and also cancels the update.
                SetBubbleEvent((oper as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (System.Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(
                    $"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}",
                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this reads the active form rather than
            // businessObjectInfo.CurrentForm, so it assumes the form being deleted from is the one
            // in focus.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            IOperationInOutProperty oper = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationInOutProperty);
            try
            {
                // Freezing stops the form repainting while the bean reads it; the finally block
                // always unfreezes, even when loading or CanDelete throws.
                form.Freeze(true);

                (oper as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // A record that is still in use cancels the delete, and the bean's own
                // ErrorDescription is passed as the message.
                if (!oper.CanDelete())
                    SetBubbleEvent(false, oper.ErrorDescription);
            }
            catch (System.Exception e)
            {
                // Any failure while checking also cancels the delete, so an error never lets a
                // record through.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var oper = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
            (oper as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            (oper as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
            // View mode is left alone. In any other mode the form is reset to OK, because loading
            // values into the form would otherwise mark it as changed.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE;
                // The operation code stays editable only while the record could still be deleted.
                if (!oper.CanDelete())
                    form.Items.Item("oprCodBox")
                        .SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1,
                            BoModeVisualBehavior.mvb_False);
                else
                    form.Items.Item("oprCodBox")
                        .SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1,
                            BoModeVisualBehavior.mvb_True);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This limits the handler to the form type registered in the EnableEvent attribute.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE");
        }
    }
}
