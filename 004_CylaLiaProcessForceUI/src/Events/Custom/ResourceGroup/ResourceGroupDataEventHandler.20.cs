/*
 * Validates resource group forms and keeps them in step with a resource group document built by
 * the UDO factory. Before an add, update or delete, the document is filled from the form and
 * checks the data. A false result or an exception cancels the event through SetBubbleEvent. After
 * a load, the document writes its values back into the form and decides whether the group code can
 * be edited.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    /// <summary>
    /// This string must match the FormTypeEx test in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : ApplicationDataEvent
    {
        public ResourceGroupDataEventHandler() : base()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // The document starts empty and takes every value from the form before validation
            // runs.
            IResourceGroup table = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceGroup) as IResourceGroup;
            (table as UIUDOBean).LoadFromForm(form);
            try
            {
                // The boolean from LoadToFormBeforeAdd becomes the bubble-event result, so false
                // stops the add.
                SetBubbleEvent((table as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception ex)
            {
                // An exception shows a status bar message and cancels the add.
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IResourceGroup table = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceGroup) as IResourceGroup;
            (table as UIUDOBean).LoadFromForm(form);
            try
            {
                // As in the add path, false from LoadToFormBeforeUpdate stops the update.
                SetBubbleEvent((table as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (System.Exception ex)
            {
                // An exception here reports the error and cancels the update.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Delete Before
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, the form comes from the application's active form, not
            // from businessObjectInfo.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            IResourceGroup table = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceGroup);
            try
            {
                // Freezing stops redraws while the form is read, and the finally block unfreezes
                // it even when loading throws.
                form.Freeze(true);
                (table as UIUDOBean).LoadFromForm(form);
                // A failed CanDelete cancels the delete and shows the document's ErrorDescription
                // as the message.
                if (!table.CanDelete())
                    SetBubbleEvent(false, table.ErrorDescription);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IResourceGroup table = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceGroup) as IResourceGroup;
            (table as UIUDOBean).LoadFromForm(form);


            (table as UIUDOBean).LoadToForm(form);

            // The same CanDelete check locks grpCodBox for mode mask 1 when deletion is not
            // allowed, and unlocks it otherwise.
            if (!table.CanDelete())
                form.Items.Item("grpCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
            else
                form.Items.Item("grpCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for forms whose FormTypeEx is exactly this string.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
        }
    }
}
