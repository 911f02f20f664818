using CylaLia.Core.DI.BOH;
using CylaLia.Core.Messages;
using CylaLia.Core.Messages.Containers;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Aggregates.Document.ResourceGroup;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;
using CylaLia.ProcessForce.BusinessObjectInfo;
using CylaLia.ProcessForce.CustomObjectHandlers.Documents.ResourceGroup.Constants;
using CylaLia.ProcessForce.Tools;
using SAPbobsCOM;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using System;
using Connect = CylaLia.Core.Connection.ConnectionHolder;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : ApplicationDataEvent
    {
        public ResourceGroupDataEventHandler() : base()
        {
        }

        // OnFormDataAddBefore - load data from form to UDO
        // SetBubble event to UDO.LoadToFormBeforeAdd
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IResourceGroup resourseGrp = Factory.UdoFactoryClass.CreateDocument(
                string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceGroup) as IResourceGroup;

            (resourseGrp as UIUDOBean).LoadFromForm(form);
            try
            {
                // The add goes on only if LoadToFormBeforeAdd returns true. If it throws, the
                // error is shown on the status bar and the add is cancelled.
                this.SetBubbleEvent((resourseGrp as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                Connect.Application.StatusBar.SetText(string.Format("{0}: {1}",
                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message),
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
        }

        // same as OnFormDataAddBefore - but form action is Update
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IResourceGroup resourseGrp = Factory.UdoFactoryClass.CreateDocument(
                string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceGroup) as IResourceGroup;

            (resourseGrp as UIUDOBean).LoadFromForm(form);
            try
            {
                // Same rule as the add path: the update is blocked by a false return from
                // LoadToFormBeforeUpdate or by an exception.
                this.SetBubbleEvent((resourseGrp as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                Connect.Application.StatusBar.SetText(string.Format("{0}: {1}",
                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message),
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
        }

        // OnFormDataDeleteBefore
        // freeze the form for the time of procedures
        // if the UDO cannot be deleted, bubble event set to false
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses the active form rather than businessObjectInfo.CurrentForm, so the delete check
            // runs against whichever form has focus.
            Form form = Connect.Application.Forms.ActiveForm;
            IResourceGroup resourceGrp = Factory.UdoFactoryClass.CreateDocument(
                string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceGroup);
            try
            {
                // Freezing is undone in finally, so the form is unfrozen even when loading or
                // CanDelete throws.
                form.Freeze(true);
                (resourceGrp as UIUDOBean).LoadFromForm(form);

                // A group that CanDelete rejects cancels the delete, and its ErrorDescription
                // becomes the message shown.
                if (!resourceGrp.CanDelete())
                    this.SetBubbleEvent(false, resourceGrp.ErrorDescription);
            }
            catch (Exception ex)
            {
                // Any failure while checking also cancels the delete, so a group is never deleted
                // on an unchecked state.
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// checks wheather the UDO is used in any resource
        /// </summary>
        private bool ResorceGroupUsedInResource(string resourceGroupCode)
        {
            bool used = false;
            Core.DI.Database.QueryManager queryManager = new Core.DI.Database.QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_ORSC";
            queryManager.SetSimpleResultFields(new string[] { "Code" });
            queryManager.SetSimpleWhereFields(new string[] { "U_RscGrpCode" });

            // Looks up resources in @DORBEFEN_ORSC whose U_RscGrpCode equals the given code; the
            // result set is disposed after counting.
            using (var res = queryManager.ExecuteSimpleParameters(string.Empty, resourceGroupCode))
            {
                // One matching resource is enough to count the group as used.
                if (res.RecordCount >= 1)
                {
                    used = true;
                }
            }
            return used;
        }

        // OnFormDataAddAfter - nothing to do here
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        // OnFormDataUpdateAfter - same as OnFormDataAddAfter
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        // On form load set the UDO Code field editable/not editable
        // depends on whether the UDO can be deleted
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IResourceGroup resourceGrp = Factory.UdoFactoryClass.CreateDocument(
                string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceGroup) as IResourceGroup;

            (resourceGrp as UIUDOBean).LoadFromForm(form);
            (resourceGrp as UIUDOBean).LoadToForm(form);
            // The group code box is editable only while the group can be deleted. This keeps a
            // code that other records still point to from being changed.
            if (!resourceGrp.CanDelete())
                form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
            else
                form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
        }

        // HandleEvent - checks wheather the event is triggered by any form with type "DORBEFEN_ResourceGroup"
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool handle = false;

            // Exact, case-sensitive match on the form type, so other forms' data events are
            // ignored.
            handle = businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";

            return handle;
        }
    }
}
