/*
 * Validates and loads resource group records on the "DORBEFEN_ResourceGroup" form. Before an add,
 * update or delete, a new IResourceGroup from UdoFactoryClass is filled from the form and asked
 * whether the action may go on. A refusal or an exception cancels the action through
 * SetBubbleEvent. After a record loads, the bean writes itself back into the form, and the group
 * code field becomes editable or read-only depending on CanDelete.
 */
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;
using System;
using SBOApp = CylaLia.Core.Connection.ConnectionHolder;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ResourceGroupDataEventHandler()
        {
        }
        /// <summary>
        /// A false result from LoadToFormBeforeAdd cancels the add; an exception shows on the
        /// status bar and cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var pForm= businessObjectInfo.CurrentForm;
            IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceGroup) as IResourceGroup;
            (resourceGroup as UIUDOBean).LoadFromForm(pForm);
            try
            {
                this.SetBubbleEvent((resourceGroup as UIUDOBean).LoadToFormBeforeAdd(pForm));
            }
            catch (Exception e)
            {
                SBOApp.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var pForm = businessObjectInfo.CurrentForm;
            IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceGroup) as IResourceGroup;
            (resourceGroup as UIUDOBean).LoadFromForm(pForm);
            try
            {
                // A false result from LoadToFormBeforeUpdate cancels the update; an exception is
                // shown on the status bar and also cancels it.
                this.SetBubbleEvent((resourceGroup as UIUDOBean).LoadToFormBeforeUpdate(pForm));
            }
            catch (Exception e)
            {
                SBOApp.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from Application.Forms.ActiveForm rather than from
            // businessObjectInfo, so this acts on whatever form is active when the delete is
            // requested.
            var pForm = SBOApp.Application.Forms.ActiveForm;
            IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceGroup);
            try
            {
                // The freeze is undone in finally, which also runs after the early return and
                // after an exception.
                pForm.Freeze(true);
                (resourceGroup as UIUDOBean).LoadFromForm(pForm);
                // When CanDelete is false, the delete is cancelled and ErrorDescription goes to
                // SetBubbleEvent as the message. Otherwise the event keeps bubbling.
                if (!resourceGroup.CanDelete())
                    SetBubbleEvent(false, resourceGroup.ErrorDescription);
                return;

            }
            catch (Exception ex)
            {
                // Any exception while reading the form or checking the group also cancels the
                // delete, with the exception's message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                pForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var pForm = businessObjectInfo.CurrentForm;
            IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.ResourceGroup) as IResourceGroup;
            (resourceGroup as UIUDOBean).LoadFromForm(pForm);
            (resourceGroup as UIUDOBean).LoadToForm(pForm);
            // When CanDelete refuses, the auto-managed editable attribute of "grpCodBox" is turned
            // off, so the group's code cannot be changed; otherwise it is turned on.
            if (!resourceGroup.CanDelete())
            {
                pForm.Items.Item("grpCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
            }
            else
            {
                pForm.Items.Item("grpCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
            }
        }

        private bool ResorceGroupUsedInResource(string resourceGroupCode)
        {
            bool usedInResource = false;
            CylaLia.Core.DI.Database.QueryManager qm = new CylaLia.Core.DI.Database.QueryManager();
            qm.SimpleTableName = "@DORBEFEN_ORSC";
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("U_RscGrpCode");
            using (var p1Recordset = qm.ExecuteSimpleParameters("", resourceGroupCode))
            {
                if (p1Recordset.RecordCount >= 1)
                {
                    usedInResource = true;
                }
            }
            return usedInResource;
        }


        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
        }
    }
}
