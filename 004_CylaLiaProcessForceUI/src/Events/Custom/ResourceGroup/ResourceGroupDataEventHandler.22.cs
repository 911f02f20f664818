/*
 * Handles SAP Business One data events for the resource group form. Each non-empty handler builds
 * a new resource group document from the form's current contents, so no state is kept between
 * events. Before an add or an update, the document writes itself back into the form, and its
 * boolean result decides whether the operation goes ahead. A delete is vetoed when the document
 * reports it cannot be deleted. After a load, the same check decides whether the group code field
 * can be edited.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Logging;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;
using CylaLia.ProcessForce.UI.UISettings;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : ApplicationDataEvent
    {
        public ResourceGroupDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var rg = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otResourceGroup) as IResourceGroup;
            (rg as UIUDOBean).LoadFromForm(form);
            try
            {
                // The bean's return value becomes the bubble flag, so false from
                // LoadToFormBeforeAdd cancels the add without an error message.
                SetBubbleEvent((rg as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                // An exception here is reported on the status bar and vetoes the add.
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                // The exception text follows the translated prefix, so the user sees both the
                // generic error and its cause.
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var rg = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otResourceGroup) as IResourceGroup;
            (rg as UIUDOBean).LoadFromForm(form);
            try
            {
                // Works like the add path, but calls LoadToFormBeforeUpdate, whose false result
                // cancels the update.
                SetBubbleEvent((rg as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                // As with add, an exception shows a status message and vetoes the
                // update.
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo) { }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler reads the active form rather than businessObjectInfo.CurrentForm,
            // unlike the other handlers.
            var form = ConnectionHolder.Application.Forms.ActiveForm;                       
            IResourceGroup rg =  Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otResourceGroup);                     
            try
            {
                // Freezing happens inside the try, so the finally block unfreezes the form on
                // success, on a veto and after the exception path's return.
                form.Freeze(true);
                (rg as UIUDOBean).LoadFromForm(form);
                // The document's ErrorDescription is passed with the veto so the user sees why
                // deletion was refused.
                if (!rg.CanDelete())
                    SetBubbleEvent(false, rg.ErrorDescription);

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }
       

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var rg = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otResourceGroup) as IResourceGroup;
            (rg as UIUDOBean).LoadFromForm(form);
            (rg as UIUDOBean).LoadToForm(form);

            // The group code stays editable only while CanDelete is true, so the code is locked in
            // the same cases where a delete would be refused.
            if (rg.CanDelete())
                form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
            else
                form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
        }

        private bool ResorceGroupUsedInResource(string resourceGroupCode)
        {
            bool result = false;
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_ORSC";
            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[] { "U_RscGrpCode" });
            using (var rs = qm.ExecuteSimpleParameters("", resourceGroupCode))
            {
                if (rs.RecordCount >= 1)
                    result = true;
            }
            return result;
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to forms whose FormTypeEx matches the same string passed to the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
        }
    }
}
