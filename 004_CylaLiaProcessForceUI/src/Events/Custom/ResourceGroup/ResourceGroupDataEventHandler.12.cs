/*
 * Handles data events on the resource group form. Each handler builds a fresh resource group
 * document through the factory, fills it from the form, and keeps no state between events. Before
 * add or update, the document's own before-add or before-update step decides whether the operation
 * goes ahead. Before delete, its CanDelete check decides. After load, CanDelete sets whether the
 * group code item can be edited.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : ApplicationDataEvent
    {
        public ResourceGroupDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var sForm = businessObjectInfo.CurrentForm;
            // Creating and loading the document sit outside the try, so the status bar message
            // only covers the before-add step.
            IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceGroup) as IResourceGroup;
            (resourceGroup as API.Core.UIUDOBean).LoadFromForm(sForm);

            try
            {
                // The result of the bean's validation decides whether the add goes ahead; if it
                // throws, a status bar error is shown and the add is cancelled.
                SetBubbleEvent((resourceGroup as API.Core.UIUDOBean).LoadToFormBeforeAdd(sForm));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var sForm = businessObjectInfo.CurrentForm;
            // This mirrors the add path. Here LoadToFormBeforeUpdate's result decides whether the
            // update bubbles, and a throw shows the update error message and cancels.
            IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceGroup) as IResourceGroup;
            (resourceGroup as API.Core.UIUDOBean).LoadFromForm(sForm);

            try
            {
                SetBubbleEvent((resourceGroup as API.Core.UIUDOBean).LoadToFormBeforeUpdate(sForm));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler reads the application's active form rather than
            // businessObjectInfo.CurrentForm.
            Form sForm = ConnectionHolder.Application.Forms.ActiveForm;
            IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceGroup);
            try
            {
                // The form stays frozen while it is read. The finally block unfreezes it whether
                // CanDelete returns, fails or throws.
                sForm.Freeze(true);
                (resourceGroup as API.Core.UIUDOBean).LoadFromForm(sForm);
                // A false result cancels the delete and passes the document's ErrorDescription
                // along as the message.
                if (!resourceGroup.CanDelete())
                    SetBubbleEvent(false, resourceGroup.ErrorDescription);
            }
            catch (Exception ex)
            {
                // Any exception also cancels the delete, using the exception text as the message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                sForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var sForm = businessObjectInfo.CurrentForm;
            // The form's values are loaded into the document and then written back before the
            // delete check runs.
            IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceGroup) as IResourceGroup;
            (resourceGroup as API.Core.UIUDOBean).LoadFromForm(sForm);
            (resourceGroup as API.Core.UIUDOBean).LoadToForm(sForm);

            // In OK mode the group code item is editable only when the loaded group can be
            // deleted. Otherwise it is locked in that mode.
            if (resourceGroup.CanDelete())
                sForm.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)BoAutoFormMode.afm_Ok, BoModeVisualBehavior.mvb_True);
            else
                sForm.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)BoAutoFormMode.afm_Ok, BoModeVisualBehavior.mvb_False);
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The handler runs only for forms whose FormTypeEx exactly equals this string,
            // compared by ordinal and case-sensitive.
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
            return result;
        }
    }
}
