/*
 * Checks and adjusts data events of the resource group form. Before an add or update, a new
 * resource group document is built through the factory and filled from the form, and its own check
 * decides whether the event goes on. Before a delete, the document must report that deletion is
 * allowed. After data loads, the same deletion rule decides whether grpCodBox can be edited.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Contracts;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    /// <summary>
    /// The form type string here is the same one HandleEvent compares against below.
    /// </summary>
    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : ApplicationDataEvent
    {
        public ResourceGroupDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;

            // The document is typed dynamic, so its members are resolved only at run time, and
            // LoadFromForm runs outside the try, so an error there gives no status bar message.
            dynamic oUDO = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.loResourceGroup);
            oUDO.LoadFromForm(oForm);
            try
            {
                // The result of the add check decides whether the add goes ahead. If it throws,
                // the status bar message is shown and the add is cancelled.
                SetBubbleEvent(oUDO.LoadToFormBeforeAdd(oForm));
            }
            catch (System.Exception err)
            {
                // The message is the translated add error text, a colon, then the exception text,
                // shown briefly as an error.
                Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), err.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            Form oForm = businessObjectInfo.CurrentForm;

            dynamic oUDO = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.loResourceGroup);
            oUDO.LoadFromForm(oForm);
            try
            {
                // Same rule as for add: the check result allows or cancels the update, and an
                // exception shows an error and cancels the update.
                SetBubbleEvent(oUDO.LoadToFormBeforeUpdate(oForm));

            }
            catch (System.Exception err)
            {
                Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), err.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            // The form comes from the application's active form rather than from
            // businessObjectInfo.
            Form oForm = Connection.ConnectionHolder.Application.Forms.ActiveForm;
            API.Documents.ResourceGroup.IResourceGroup ResourceGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.loResourceGroup);
            try
            {
                // Freezing stops redraws while the form is read, and the finally block unfreezes
                // it on every path, exceptions included.
                oForm.Freeze(true);
                ResourceGroup.LoadFromForm(oForm);
                // A refused delete passes the document's ErrorDescription as the message for the
                // user.
                if (!ResourceGroup.CanDelete())
                    SetBubbleEvent(false, ResourceGroup.ErrorDescription);

            }
            catch (System.Exception err)
            {
                // Any exception while loading or checking also cancels the delete, with the
                // exception text as the message.
                SetBubbleEvent(false, err.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;

            API.Documents.ResourceGroup.IResourceGroup ResourceGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.loResourceGroup);
            ResourceGroup.LoadFromForm(oForm);
            ResourceGroup.LoadToForm(oForm);

            // The field stays editable only while the record can still be deleted, and is locked
            // otherwise.
            if (ResourceGroup.CanDelete())
            {
                oForm.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
            }
            else
            {
                oForm.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on the form's extended type, and any other type gives false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
        }
    }
}
