/*
 * Handles SAP Business One data events for the resource group form, accepting only events whose
 * form type is "DORBEFEN_ResourceGroup". Each handler builds a fresh resource group document
 * through the factory and fills it from the form before acting on it. Before add and update, the
 * document's result decides whether the action goes ahead, and any exception becomes a translated
 * status bar error that cancels it. Before delete, the action is cancelled with a reason when
 * CanDelete fails. After load, the group code field is editable in OK mode only if the record can
 * be deleted.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using UDO = CylaLia.ProcessForce.API.Documents.ResourceGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : ApplicationDataEvent
    {
        public ResourceGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            // The document is created empty and only gets its values from LoadFromForm, so that
            // call must come before the LoadToFormBeforeAdd step.
            var ResourceGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceGroup) as UDO.IResourceGroup;
            (ResourceGroup as API.Core.UIUDOBean).LoadFromForm(form);
            // If validation throws, a status bar message is shown and the add is cancelled.
            try
            {
                // The boolean returned by LoadToFormBeforeAdd decides whether the add continues;
                // false cancels it without a status bar message from this handler.
                base.SetBubbleEvent((ResourceGroup as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                base.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            var ResourceGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceGroup) as UDO.IResourceGroup;
            (ResourceGroup as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                base.SetBubbleEvent((ResourceGroup as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                // Same pattern as the add path, but with the update error key in the message
                // prefix.
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                base.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This takes the application's active form rather than businessObjectInfo.CurrentForm.
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            UDO.IResourceGroup ResourceGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceGroup);
            try
            {
                // The form is frozen while it is read, and the finally block unfreezes it even
                // when loading or CanDelete throws.
                form.Freeze(true);
                (ResourceGroup as API.Core.UIUDOBean).LoadFromForm(form);

                if (!ResourceGroup.CanDelete())
                {
                    // When deletion is refused, the document's ErrorDescription is passed along as
                    // the reason for cancelling.
                    base.SetBubbleEvent(false, ResourceGroup.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            UDO.IResourceGroup ResourceGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceGroup) as UDO.IResourceGroup;
            (ResourceGroup as API.Core.UIUDOBean).LoadFromForm(form);

            (ResourceGroup as API.Core.UIUDOBean).LoadToForm(form);

            // A record that cannot be deleted gets a locked group code in OK mode, while a
            // deletable one keeps the code editable.
            if (!ResourceGroup.CanDelete())
            {
                form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)BoAutoFormMode.afm_Ok, BoModeVisualBehavior.mvb_False);
            }
            else
            {
                form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)BoAutoFormMode.afm_Ok, BoModeVisualBehavior.mvb_True);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returning false for any other form type keeps these handlers from running on
            // unrelated forms.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
        }
    }
}
