/*
 * Checks operation property records on the "DORBEFEN_OperationProp" form before the framework lets
 * an add, update or delete go ahead, and refreshes the form after a record loads. Each handler
 * builds a new operation property document from the factory and fills it from the form. That
 * document then decides the outcome, either by the value its before-add or before-update check
 * returns or by its CanDelete result. No state is kept between events, so handlers can fire in any
 * order.
 */
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.OperationProperty;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    /// <summary>
    /// The attribute binds the handler to this form UID, and HandleEvent below also filters on the
    /// form type.
    /// </summary>
    [EnableEvent(FormUID: "DORBEFEN_OperationProp")]
    internal class OperationPropertyDataEventHandler : ApplicationDataEvent
    {

        public OperationPropertyDataEventHandler()
            : base()
        {

        }



        /// <summary>
        /// LoadFromForm runs outside the try, so an exception while reading the form is not caught
        /// here and shows no status bar message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form userForm = businessObjectInfo.CurrentForm;
            IOperationProperty data = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.uPFOperationType) as IOperationProperty;
            ((UIUDOBean)data).LoadFromForm(userForm);
            try
            {
                // The bubble result comes from LoadToFormBeforeAdd, so a false return cancels the
                // add. An exception also cancels the add and shows a status bar error.
                SetBubbleEvent(((UIUDOBean)data).LoadToFormBeforeAdd(userForm));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Nothing runs after a successful add, and the same holds for update.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form userForm = businessObjectInfo.CurrentForm;
            IOperationProperty data = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.uPFOperationType) as IOperationProperty;
            ((UIUDOBean)data).LoadFromForm(userForm);
            try
            {
                // A false return cancels the update; as with add, an exception also cancels it and
                // reports to the status bar.
                SetBubbleEvent(((UIUDOBean)data).LoadToFormBeforeUpdate(userForm));
            }
            catch (Exception ex)
            {

                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
          
        }

        /// <summary>
        /// The form comes from the application's active form rather than from businessObjectInfo,
        /// unlike the other handlers.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form userForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            IOperationProperty data = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.uPFOperationType) as IOperationProperty;
            try
            {
                // The freeze is undone in the finally block, so the form is unfrozen even when
                // loading or CanDelete throws.
                userForm.Freeze(true);
                ((UIUDOBean)data).LoadFromForm(userForm);
                // When the delete is refused, the document's ErrorDescription goes out as the
                // message that explains the cancellation.
                if (data.CanDelete() == false)
                    SetBubbleEvent(false, data.ErrorDescription);
            }
            catch (Exception ex)
            {
                // An exception cancels the delete too, and its message is shown in place of a
                // translated text.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                userForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form userForm = businessObjectInfo.CurrentForm;
            // The record's values are read from the form and then written back through the
            // document, which lets the document adjust what the form shows.
            IOperationProperty data = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.uPFOperationType) as IOperationProperty;
            ((UIUDOBean)data).LoadFromForm(userForm);
            ((UIUDOBean)data).LoadToForm(userForm);
            // View mode is left as it is. Any other mode is reset to OK after LoadToForm has
            // written values back into the form.
            if (userForm.Mode != BoFormMode.fm_VIEW_MODE)
            {
                userForm.Mode = (BoFormMode.fm_OK_MODE);
                // The operation code box is locked while the record cannot be deleted and stays
                // editable otherwise.
                if (((IUDOBean)data).CanDelete() == false)
                    userForm.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                else
                    userForm.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so other form types are ignored.
            return ( businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp");
        }


    }
}
