/*
 * Applies the same form data event pattern to resource groups. Objects come from UdoFactoryClass,
 * are filled from the form, and decide add, update and delete through SetBubbleEvent. Add and
 * update failures show a translated status bar error and cancel the operation. Delete runs its
 * check with the form frozen. After load, CanDelete decides whether "grpCodBox" is editable in OK
 * mode. HandleEvent filters the events by form type before any of these handlers apply.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    /// <summary>
    /// Bound to the resource group object; HandleEvent below also limits it to the
    /// DORBEFEN_ResourceGroup form type.
    /// </summary>
    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// PostSharp logging is excluded from this constructor.
        /// </summary>
        [Log(AttributeExclude = true)]
        public ResourceGroupDataEventHandler()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // Each handler builds a new resource group and loads it from the current form, so
                // no state carries over between events.
                IResourceGroup resGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceGroup) as API.Documents.ResourceGroup.IResourceGroup;
                (resGroup as API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // The value from LoadToFormBeforeAdd decides whether the add proceeds; when it
                    // throws, the status bar error is shown and the add is cancelled.
                    SetBubbleEvent((resGroup as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // Unlike the production order detail handler, the add error text is translated
                    // without a form type argument.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception)
            {
                // Errors from the factory or LoadFromForm are rethrown unchanged rather than
                // turned into a cancelled event.
                throw;
            }
        }

        /// <summary>
        /// The add-after and update-after events deliberately do nothing.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                IResourceGroup resGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceGroup) as API.Documents.ResourceGroup.IResourceGroup;
                (resGroup as API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // The LoadToFormBeforeUpdate result decides whether the update proceeds. An
                    // exception shows the translated update error and cancels it.
                    SetBubbleEvent((resGroup as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                // The active form is used for the delete check, not
                // businessObjectInfo.CurrentForm.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                IResourceGroup resGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceGroup);
                try
                {
                    // The form is frozen before loading, and the finally block unfreezes the same
                    // form even if LoadFromForm or CanDelete throws.
                    form.Freeze(true);
                    (resGroup as API.Core.UIUDOBean).LoadFromForm(form);
                    // A refusal cancels the delete with the object's ErrorDescription. Otherwise
                    // the event is not changed.
                    if (!resGroup.CanDelete())
                        SetBubbleEvent(false, resGroup.ErrorDescription);
                }
                catch (Exception ex)
                {
                    // Any exception during the check cancels the delete and reports its message.
                    SetBubbleEvent(false, ex.Message);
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
                Form form = businessObjectInfo.CurrentForm;
                IResourceGroup resGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceGroup) as API.Documents.ResourceGroup.IResourceGroup;
                (resGroup as API.Core.UIUDOBean).LoadFromForm(form);
                (resGroup as API.Core.UIUDOBean).LoadToForm(form);
                // When deletion is blocked, "grpCodBox" is made non-editable in OK mode, and the
                // return skips re-enabling it.
                if (!resGroup.CanDelete())
                {
                    form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)BoAutoFormMode.afm_Ok, BoModeVisualBehavior.mvb_False);
                    return;
                }
                // A deletable group keeps "grpCodBox" editable in OK mode. Setting the attribute
                // on every load resets whatever state the previous record left.
                form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)BoAutoFormMode.afm_Ok, BoModeVisualBehavior.mvb_True);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Only events whose FormTypeEx equals "DORBEFEN_ResourceGroup" return true. Any other form
        /// type returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
        }
    }
}
