/*
 * Handles SAP Business One data events for the operation property form. Before an add or update, a
 * new operation property bean reads the form and its validation result decides whether the action
 * goes ahead. Before a delete, the bean's CanDelete result decides. After a load, the bean writes
 * its data back to the form and sets whether the code box can be edited. HandleEvent limits all of
 * this to one form type.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.OperationProperty;
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.Translations;

    using PostSharp.Patterns.Diagnostics;

    using SAPbouiCOM;

    /// <summary>
    /// The id given here is the same string that HandleEvent compares the form type against.
    /// </summary>
    [EnableEvent("DORBEFEN_OperationProp")]
    internal class OperationPropertyDataEventHandler : ApplicationDataEvent
    {
        [Log(AttributeExclude = true)]
        public OperationPropertyDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            // A new bean is made for each event, so each call works from the form's current
            // contents.
            IOperationProperty bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BoOperationProperty) as IOperationProperty;

            (bean as UIUDOBean).LoadFromForm(form);

            try
            {
                // The bubble flag takes the validation result, so a false result cancels the add;
                // an exception writes to the status bar and also cancels the add.
                this.SetBubbleEvent((bean as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception ex)
            {
                // The status text is the translated prefix, a colon, then the exception message.
                var message = string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message);
                ConnectionHolder.Application.StatusBar.SetText(message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Nothing happens after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            IOperationProperty bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BoOperationProperty) as IOperationProperty;

            (bean as UIUDOBean).LoadFromForm(form);

            try
            {
                // Same rule as for add: a false result cancels the update, and an exception
                // reports to the status bar and cancels it too.
                this.SetBubbleEvent((bean as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (System.Exception ex)
            {
                var message = string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message);
                ConnectionHolder.Application.StatusBar.SetText(message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler reads the application's active form, while the other handlers use
            // businessObjectInfo.CurrentForm.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            IOperationProperty bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BoOperationProperty);

            try
            {
                // The form stays frozen while the bean reads it. The finally block unfreezes it
                // even if LoadFromForm or CanDelete throws.
                form.Freeze(true);
                (bean as UIUDOBean).LoadFromForm(form);

                // A false result cancels the delete and passes the bean's ErrorDescription. A true
                // result leaves the bubble flag unchanged.
                if (!bean.CanDelete())
                    this.SetBubbleEvent(false, bean.ErrorDescription);
            }
            catch (System.Exception ex)
            {
                // Here the exception message goes with the cancel itself, not to the status bar as
                // in add and update.
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The data goes from the form into the bean and back, so the form shows what the bean
            // loaded.
            Form form = businessObjectInfo.CurrentForm;
            IOperationProperty bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BoOperationProperty) as IOperationProperty;
            (bean as UIUDOBean).LoadFromForm(form);
            (bean as UIUDOBean).LoadToForm(form);

            // Forms in view mode are left unchanged. Any other mode is set to OK, and the code box
            // is editable in that mode only when CanDelete is true.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE;
                if (!bean.CanDelete())
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                else
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This is an exact, case-sensitive match, so every other form type skips this handler.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp";
        }
    }
}
