/*
 * Runs the add, update, delete and load checks for forms whose type is "DORBEFEN_ResourceGroup".
 * Each handler creates a new resource group document from the factory and fills it from the form,
 * so the document's own logic decides what happens. Before add and before update, the document
 * writes its data back to the form, and the boolean it returns lets the operation go on or cancels
 * it. Before delete and after load, CanDelete decides whether the delete is cancelled or the group
 * code field stays editable.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;

using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;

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
            Form form = businessObjectInfo.CurrentForm;
            // The document is created with an empty key and gets its values only from the form in
            // the next call, so its state always matches what is on screen.
            IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceGroup) as IResourceGroup;            
            (resourceGroup as UIUDOBean).LoadFromForm(form);
            try
            {
                // The result of LoadToFormBeforeAdd is passed straight to SetBubbleEvent, so a
                // false result cancels the add without any status bar message.
                SetBubbleEvent((resourceGroup as UIUDOBean).LoadToFormBeforeAdd(form));                
            }
            catch (Exception e)
            {
                // On an exception the add is cancelled and the error goes to the status bar.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }


        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
        }



        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceGroup) as IResourceGroup;            
            (resourceGroup as UIUDOBean).LoadFromForm(form);
          
            try
            {
                SetBubbleEvent((resourceGroup as UIUDOBean).LoadToFormBeforeUpdate(form));

            }
            catch (Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }


        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler takes the form from the application's active form, while the other
            // handlers use businessObjectInfo.CurrentForm.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceGroup);
            try
            {
                // The form stays frozen while it is read, and the finally block unfreezes it even
                // when loading or CanDelete throws.
                form.Freeze(true);
                (resourceGroup as UIUDOBean).LoadFromForm(form);
                if (!resourceGroup.CanDelete())
                {
                    // A failed CanDelete cancels the delete and shows the document's
                    // ErrorDescription as the message.
                    SetBubbleEvent(false, resourceGroup.ErrorDescription);

                }
            }
            catch (Exception e)
            {
                // Any exception also cancels the delete, and the exception text is used as the
                // message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceGroup) as IResourceGroup;
            (resourceGroup as UIUDOBean).LoadFromForm(form);
            (resourceGroup as UIUDOBean).LoadToForm(form);
            // The group code item is set not editable when CanDelete fails and editable otherwise,
            // so the same check that blocks a delete also locks the code.
            if (!resourceGroup.CanDelete())
            {
                form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);

            }
            else
            {
                form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only this form type returns true, so data events from other forms never reach the
            // handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
        }
    }
}
