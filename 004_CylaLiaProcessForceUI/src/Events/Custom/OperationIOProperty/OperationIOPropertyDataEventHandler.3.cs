/*
 * Handles the data events of forms whose type is "DORBEFEN_OIOP_CODE", building a fresh operation
 * input/output property bean from UdoFactoryClass for each event and filling it from the form.
 * Before add or update, the bean's LoadToFormBeforeAdd or LoadToFormBeforeUpdate result decides
 * whether the action goes on. Before delete, its CanDelete check decides. After a load, the bean
 * writes back to the form and sets whether the operation code field is editable. No state is kept
 * between events.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    /// <summary>
    /// The same form type string is what HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    internal class OperationIOPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationIOPropertyDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                // LoadFromForm must run before the check so the bean holds the form's current
                // values; a new bean is made on every call.
                IOperationInOutProperty bean = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BOInputOutputBean) as IOperationInOutProperty;
                (bean as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // The returned boolean becomes the bubble flag, so a false result cancels the
                    // add.
                    SetBubbleEvent((bean as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception exc)
                {
                    // An exception here shows a status bar error and cancels the add.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), exc.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                // Exceptions outside the inner block, such as from creating or loading the bean,
                // are rethrown unchanged rather than shown on the status bar.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                IOperationInOutProperty bean = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BOInputOutputBean) as IOperationInOutProperty;
                (bean as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    SetBubbleEvent((bean as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception exc)
                {
                    // As with add, an exception reports to the status bar and cancels the
                    // update.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), exc.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one takes the form from the application's active
                // form, not from businessObjectInfo.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                IOperationInOutProperty bean = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BOInputOutputBean);
                try
                {
                    // Freezing happens inside the try so the finally block unfreezes the form even
                    // when loading or the check throws.
                    form.Freeze(true);
                    (bean as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    // A refused delete is cancelled with the bean's own ErrorDescription as the
                    // message.
                    if (!bean.CanDelete())
                        SetBubbleEvent(false, bean.ErrorDescription);
                }
                catch (Exception exc)
                {
                    // Any failure while loading or checking also cancels the delete, using the
                    // exception text as the message.
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                IOperationInOutProperty udoBean = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BOInputOutputBean) as IOperationInOutProperty;
                (udoBean as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (udoBean as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                // In view mode the form mode and the code field's editability are left as they
                // are.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    // Switching to OK mode marks the freshly loaded record as unchanged.
                    form.Mode = BoFormMode.fm_OK_MODE;

                    // The operation code field is editable only when the bean says the record can
                    // be deleted; otherwise it is locked.
                    if (!udoBean.CanDelete())
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    else
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Plain string equality is exact and case-sensitive, so any other form type is
            // ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }
    }
}
