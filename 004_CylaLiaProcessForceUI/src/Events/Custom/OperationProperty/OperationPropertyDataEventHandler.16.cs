/*
 * Runs checks and form updates around the add, update, delete and load data events of the
 * operation property form. Each handler gets a new operation property document from the factory
 * and fills it from the form. It then uses that document either to allow or cancel the event
 * through SetBubbleEvent, or to update the form. Add and update run the document's pre-save step
 * on the form, and delete asks the document whether it may be deleted. After a load, the handler
 * refreshes the form and sets whether the code field can be edited.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationProperty;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    [EnableEvent("DORBEFEN_OperationProp")]
    class OperationPropertyDataEventHandler : ApplicationDataEvent
    {
        #region Methods
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            // The factory result is cast to IOperationProperty and then used as UIUDOBean, so it
            // must be both. LoadFromForm runs before the try, so a failure there is not caught by
            // this handler.
            var documentObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationProperty) as IOperationProperty;

            (documentObject as UIUDOBean).LoadFromForm(form);
            try
            {
                // The bubble flag comes from the pre-add validation result, so a false result
                // cancels the add. If it throws, the error goes to the status bar and
                // the add is cancelled.
                SetBubbleEvent((documentObject as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception exc)
            {
                // The message is the translated add-error text, a colon, then the exception text,
                // shown briefly as an error.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), exc.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Nothing is done after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            var documentObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationProperty) as IOperationProperty;

            (documentObject as UIUDOBean).LoadFromForm(form);

            try
            {
                // Follows the same pattern as add, with the update check in place of the add
                // check.
                SetBubbleEvent((documentObject as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (System.Exception exc)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), exc.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Delete reads the active form, not businessObjectInfo.CurrentForm.
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            IOperationProperty documentObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationProperty);

            try
            {
                // The form stays frozen while it is read, and the finally block unfreezes it even
                // when loading or CanDelete throws.
                form.Freeze(true);
                (documentObject as UIUDOBean).LoadFromForm(form);

                // A failed CanDelete cancels the delete and passes the document's ErrorDescription
                // along.
                if (!documentObject.CanDelete())
                    SetBubbleEvent(false, documentObject.ErrorDescription);
            }
            catch (System.Exception exc)
            {
                // Unlike add and update, errors here go to SetBubbleEvent as its message, not to
                // the status bar.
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
            IOperationProperty documentObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationProperty) as IOperationProperty;
            (documentObject as UIUDOBean).LoadFromForm(form);
            (documentObject as UIUDOBean).LoadToForm(form);

            // In view mode the form is reloaded but its mode and field editability are left as
            // they are.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE;
                // The code box is editable in OK mode only when CanDelete is true, so a record
                // that cannot be deleted keeps its code fixed.
                if (!documentObject.CanDelete())
                {
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)BoAutoFormMode.afm_Ok, BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)BoAutoFormMode.afm_Ok, BoModeVisualBehavior.mvb_True);
                }
            }
        }


        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_OperationProp form type reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp";
        }
        #endregion
    }
}
