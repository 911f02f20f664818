/*
 * Runs checks on the add, update, delete and load events of forms whose type is
 * "DORBEFEN_OIOP_CODE" and decides whether each add, update or delete goes ahead. Each handler
 * gets a fresh document from UdoFactoryClass and fills it from the form with LoadFromForm. Before
 * add and update, the document's own check returns the flag passed to SetBubbleEvent. Before
 * delete, CanDelete decides. After load, the form is refreshed and the code box is locked or
 * unlocked. No state is kept between calls.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    /// <summary>
    /// The attribute's string matches the form type that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    internal class OperationIOPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationIOPropertyDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // If the factory returns something that is not IOperationInOutProperty, the "as"
                // cast gives null and the cast on the next line fails; the outer catch then
                // rethrows that error.
                var iface = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationIOProperty) as IOperationInOutProperty;
                ((UIUDOBean)iface).LoadFromForm(form);
                try
                {
                    // The bool from LoadToFormBeforeAdd goes straight to SetBubbleEvent, so the
                    // document's own check decides whether the add continues.
                    SetBubbleEvent(((UIUDOBean)iface).LoadToFormBeforeAdd(form));
                }
                catch (System.Exception ex)
                {
                    // An exception from the pre-add check is shown in the status bar and the add
                    // is cancelled.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception)
            {
                // Errors raised while building or loading the document sit outside the inner try.
                // They reach the caller with their original stack trace instead of being shown in
                // the status bar.
                throw;
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing is done after an add; the block only keeps the same shape as the other
            // handlers.
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var iface = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationIOProperty) as IOperationInOutProperty;
                ((UIUDOBean)iface).LoadFromForm(form);
                try
                {
                    // This mirrors the add path, using LoadToFormBeforeUpdate and the update error
                    // message.
                    SetBubbleEvent(((UIUDOBean)iface).LoadToFormBeforeUpdate(form));
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This handler takes the application's active form, not
                // businessObjectInfo.CurrentForm, so it acts on whichever form has focus when the
                // delete starts.
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                IOperationInOutProperty iface = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationIOProperty);
                try
                {
                    // The freeze is undone in the finally block, so the form is unfrozen even when
                    // LoadFromForm or CanDelete throws.
                    form.Freeze(true);
                    ((UIUDOBean)iface).LoadFromForm(form);

                    // When deletion is refused, the document's ErrorDescription is passed with
                    // false as the reason.
                    if (!((CylaLia.ProcessForce.API.Core.IUDOBean)iface).CanDelete())
                        SetBubbleEvent(false, ((CylaLia.ProcessForce.API.Core.IUDOBean)iface).ErrorDescription);
                }
                catch (System.Exception ex)
                {
                    // Any exception from loading or checking also stops the delete, with its
                    // message as the reason.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var iface = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationIOProperty) as IOperationInOutProperty;
                ((UIUDOBean)iface).LoadFromForm(form);
                ((UIUDOBean)iface).LoadToForm(form);

                // In view mode the form keeps its mode and the code box's editable setting is left
                // as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    // The code box is made non-editable when the loaded record cannot be deleted
                    // and editable when it can.
                    if (!((IUDOBean)iface).CanDelete())
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    else
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The comparison is exact and case-sensitive; events from any other form type are
                // not handled here.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
