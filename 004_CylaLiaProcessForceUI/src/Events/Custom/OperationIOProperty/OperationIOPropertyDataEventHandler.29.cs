/*
 * Handles the SAP Business One data events of forms whose type is DORBEFEN_OIOP_CODE, as gated by
 * HandleEvent. Each handler builds a new operation in/out property document through the UDO
 * factory and fills it from the form with LoadFromForm before using it. Before add and update, the
 * bean's LoadToFormBeforeAdd or LoadToFormBeforeUpdate result decides whether the operation goes
 * ahead. Before delete, CanDelete decides. After load, the bean writes back to the form and sets
 * whether oprCodBox can be edited. Nothing is kept between events, because every call makes its
 * own bean.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DocumentCloners;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using SAPbobsCOM;
using System;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;
using CylaLia.Core.UI;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    /// <summary>
    /// The attribute names the same form type that HandleEvent compares against, so registration
    /// and filtering agree.
    /// </summary>
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    class OperationIOPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationIOPropertyDataEventHandler()
        { 
        }

        /// <summary>
        /// Runs before SAP commits a new record, and SetBubbleEvent(false) stops the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // LoadFromForm has to run before the before-add call, because that call works on
                // the values the bean has just read from the form.
                var currentBean = UdoFactoryClass.CreateDocument(String.Empty, ProcessForce.API.Core.ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
                (currentBean as ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // The bubble result from LoadToFormBeforeAdd decides whether the add goes
                    // ahead; an exception here is reported on the status bar and cancels the add.
                    SetBubbleEvent((currentBean as ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // The message is built as the translated prefix, a colon and the exception
                    // text, for example "prefix: message".
                    ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                // Failures while creating or loading the bean lie outside the inner try, so they
                // skip the status bar message and are rethrown with their original stack.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Mirrors OnFormDataAddBefore, but calls the update variant of the bean's check and
        /// reports through the update error message.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var currentBean = UdoFactoryClass.CreateDocument(String.Empty, ProcessForce.API.Core.ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
                (currentBean as ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // Same as for add: the returned flag allows or cancels the update, and an
                    // exception is reported and cancels it.
                    SetBubbleEvent((currentBean as ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Unlike add and update, the form comes from the application's active form rather than
        /// from businessObjectInfo.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                IOperationInOutProperty currentBean = (IOperationInOutProperty)UdoFactoryClass.CreateDocument(String.Empty, ProcessForce.API.Core.ObjectTypes.OperationInOutProperty);
                try
                {
                    // Freezing stops the form from redrawing while the bean reads it. The finally
                    // block unfreezes it even when loading or CanDelete throws.
                    form.Freeze(true);
                    (currentBean as ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    if (!currentBean.CanDelete())
                    {
                        // When CanDelete is false, the bean's ErrorDescription goes out with the
                        // cancellation, so the user sees why the delete was refused.
                        SetBubbleEvent(false, currentBean.ErrorDescription);
                    }
                }
                catch (Exception e)
                {
                    // Any exception from loading or checking also cancels the delete, with the
                    // exception text as the message and no status bar call.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record is loaded, the bean reads the form and then writes its own values back
        /// with LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var currentBean = UdoFactoryClass.CreateDocument(String.Empty, ProcessForce.API.Core.ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
                (currentBean as ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (currentBean as ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                // A form in view mode is left as it is. Otherwise the mode is set back to OK after
                // the bean's writes.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    if (!currentBean.CanDelete())
                    {
                        // A record that CanDelete refuses opens with oprCodBox locked. A deletable
                        // record gets the field editable again, so the setting never lingers from
                        // a previously loaded record.
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    }
                    else
                    {
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                    }
                }
            }
            catch (Exception e) { throw; }
        }

        /// <summary>
        /// Only forms of type DORBEFEN_OIOP_CODE are handled; every other form's data events are
        /// ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }

    }
}
