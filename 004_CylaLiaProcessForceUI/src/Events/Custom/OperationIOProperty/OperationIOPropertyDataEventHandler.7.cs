/*
 * Handles form data events for one form type by building a new operation in/out property document
 * from the form at each event and letting it decide the outcome. Before add and update, the
 * document reads the form and its result becomes the bubble flag, so false cancels the action.
 * Before delete, its CanDelete check can cancel the delete with an error text. After load, it
 * rewrites the form and sets whether the operation code field can be edited. The handler keeps no
 * fields, so nothing is shared between events.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
    using SAPbouiCOM;
    using System;
    using PostSharp.Patterns.Diagnostics;
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    internal class OperationIOPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationIOPropertyDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// The form comes from businessObjectInfo, not from the active form, so the bean reads the
        /// form that raised the event.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                IOperationInOutProperty p = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CT_OIOP) as IOperationInOutProperty;
                (p as UIUDOBean).LoadFromForm(form);
                try
                {
                    // The bean's result decides whether the add goes ahead. If it throws, a
                    // status bar error is shown and the add is cancelled.
                    base.SetBubbleEvent((p as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception e)
                {
                    // The text joins a translated prefix with the exception message. The bubble
                    // flag is then set to false so the add is not attempted after a failed check.
                    ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {e.Message}", BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    base.SetBubbleEvent(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Update works the same way as add, but calls LoadToFormBeforeUpdate and uses the update
        /// error key.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                IOperationInOutProperty p = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CT_OIOP) as IOperationInOutProperty;
                (p as UIUDOBean).LoadFromForm(form);
                try
                {
                    // The bean's result decides whether the update goes ahead. If it throws, a
                    // status bar error is shown and the update is cancelled.
                    base.SetBubbleEvent((p as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {e.Message}", BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    base.SetBubbleEvent(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike the other handlers, delete reads the active form rather than
        /// businessObjectInfo.CurrentForm.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                IOperationInOutProperty p = (dynamic)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CT_OIOP);
                try
                {
                    // The form is frozen while the bean reads it. The finally block unfreezes it
                    // even when LoadFromForm or CanDelete throws.
                    form.Freeze(true);
                    (p as UIUDOBean).LoadFromForm(form);
                    // A refusal passes the document's ErrorDescription with the cancel flag. An
                    // exception passes its own message instead.
                    if (!p.CanDelete())
                        base.SetBubbleEvent(false, p.ErrorDescription);
                }
                catch (Exception e)
                {
                    base.SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The bean is filled from the freshly loaded form and then written back, so the form shows
        /// the values as LoadToForm sets them.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                IOperationInOutProperty p = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CT_OIOP) as IOperationInOutProperty;
                (p as UIUDOBean).LoadFromForm(form);
                (p as UIUDOBean).LoadToForm(form);
                // Forms in view mode are left unchanged. Any other mode is forced to OK mode
                // before the field rule is applied.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    // If the record cannot be deleted, oprCodBox is made read-only for
                    // auto-managed mode 1. Otherwise it is made editable in that mode.
                    if (!p.CanDelete())
                    {
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    }
                    else
                    {
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only an exact FormTypeEx match is handled, and events from any other form are
            // ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }
    }
}
