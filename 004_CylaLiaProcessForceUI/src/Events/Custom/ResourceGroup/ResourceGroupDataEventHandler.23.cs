/*
 * Handles SAP Business One data events for the resource group form. Before add and update, it
 * builds a resource group document from the form and lets that document decide whether the event
 * goes on. Before delete, it asks the document whether deleting is allowed. After load, it makes
 * the code box editable or not. Each handler makes a fresh document through the factory and fills
 * it from the form, so no state is kept between events. Any failure cancels the event through
 * SetBubbleEvent(false).
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.FormEvents;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;
using CylaLia.ProcessForce.API.Validation.Notifications;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.Final;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Validation;
using CylaLia.ProcessForce.API.Validation.Rules.Queries;
using CylaLia.ProcessForce.API.Validation.Rules;
using CylaLia.ProcessForce.API.Validation.Issues;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before a new group is saved. The document is filled from the form first so that
        /// LoadToFormBeforeAdd sees the values the user entered. Its boolean result becomes the
        /// bubble flag, so a false return cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IResourceGroup group = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OtResourceGroup) as IResourceGroup;

            (group as UIUDOBean).LoadFromForm(form);

            // If LoadToFormBeforeAdd throws, the add is cancelled and the error goes to the
            // status bar.
            try
            {
                SetBubbleEvent((group as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(
                    string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"),
                        e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Follows the same steps as the add path, but calls LoadToFormBeforeUpdate and uses the
        /// update error text as the status bar prefix.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IResourceGroup group = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OtResourceGroup) as IResourceGroup;
            (group as UIUDOBean).LoadFromForm(form);
            try
            {
                SetBubbleEvent((group as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(
                    string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"),
                        e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the application's active form here, while the other handlers use
            // businessObjectInfo.CurrentForm.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            IResourceGroup group = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OtResourceGroup);
            try
            {
                // Freezing stops redraw while the document reads the form. The finally block
                // unfreezes it even when loading or CanDelete throws, so the form never stays
                // frozen.
                form.Freeze(true);
                (group as UIUDOBean).LoadFromForm(form);
                if (!group.CanDelete())
                {
                    // Cancels the delete and passes the document's ErrorDescription along as the
                    // message.
                    SetBubbleEvent(false, group.ErrorDescription);
                }
            }
            catch (Exception exception)
            {
                 SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// LoadFromForm and then LoadToForm write the document's values back into the form once the
        /// record has loaded.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IResourceGroup group = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OtResourceGroup) as IResourceGroup;
            (group as UIUDOBean).LoadFromForm(form);
            (group as UIUDOBean).LoadToForm(form);
            // When CanDelete returns false, grpCodBox is made non-editable through its
            // auto-managed editable attribute. Otherwise it is made editable.
            if (!group.CanDelete())
            {
                form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1,
                    BoModeVisualBehavior.mvb_False);
            }
            else
            {
                form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1,
                    BoModeVisualBehavior.mvb_True);
            }
        }

        private bool ResorceGroupUsedInResource(string resourceGroupCode)
        {
            bool result = false;
            QueryManager query = new QueryManager();
            query.SimpleTableName = "@DORBEFEN_ORSC";
            query.SetSimpleResultFields("Code");
            query.SetSimpleWhereFields("U_RscGrpCode");

            // The using block disposes the record set once its count has been read.
            using (var rs = query.ExecuteSimpleParameters("", resourceGroupCode))
            {
                if (rs.RecordCount >= 1)
                    result = true;
            }

            return result;
        }

        /// <summary>
        /// Returns true only for the DORBEFEN_ResourceGroup form type, so data events from other
        /// forms are not handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
        }
    }
}
