/*
 * Handles data events for the resource property form. Each handler builds a document from the
 * current form. Before add and before update, the document's result decides whether the event
 * proceeds. Before delete, the event is cancelled when CanDelete fails, and after load the code
 * field is locked in that case. Update-after reuses the document stored in resourcePropUdo by
 * update-before and sets the form's Load counter to 1, which the item-event handler for the same
 * form reads to skip the next matrix load.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using static CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    partial class ResourcePropertyDataEventHandler : ApplicationDataEvent
    {
        public ResourcePropertyDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // A document created with an empty key is filled from the form's current values by
            // LoadFromForm before it is checked.
            IResourceProperty document = CreateDocument(string.Empty, ObjectTypes.UDO_T_ORHP) as IResourceProperty;
            (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // The bool returned by LoadToFormBeforeAdd decides whether the add continues. An
                // exception is shown on the status bar and is not rethrown.
                SetBubbleEvent((document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception exception)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), exception.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // The document is kept in a field so OnFormDataUpdateAfter can call AfterUpdate on the
            // same instance. If update-before has not run on this handler, resourcePropUdo is null
            // there and the casts at update-after throw.
            resourcePropUdo = CreateDocument(string.Empty, ObjectTypes.UDO_T_ORHP) as IResourceProperty;
            (resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                SetBubbleEvent((resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception exception)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), exception.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken from the active form rather than from businessObjectInfo.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            (resourcePropUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            (resourcePropUdo as UIUDOBean).LoadToForm(form);
            try
            {
                // Setting Load to 1 makes OnMatrixLoadBefore in the item handler cancel one matrix
                // load and count back to 0.
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
                // Any failure to read Load is treated as the source being absent. It is added as a
                // short number of size 5 and set to 1.
                form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;

            IResourceProperty document = CreateDocument(string.Empty, ObjectTypes.UDO_T_ORHP);
            try
            {
                // The form stays frozen while loading, and the finally block unfreezes it even
                // when loading or CanDelete throws.
                form.Freeze(true);
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                if (!document.CanDelete())
                {
                    // Cancels the delete and passes the document's own error text.
                    SetBubbleEvent(false, document.ErrorDescription);
                }
            }
            catch (Exception exc)
            {
                // Any exception during the check also cancels the delete.
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            IResourceProperty pfUdo = CreateDocument(string.Empty, ObjectTypes.UDO_T_ORHP) as IResourceProperty;
            (pfUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            (pfUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
            // In view mode the form's mode and the code field's editability are left as they are.
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                // Forced to OK mode after LoadToForm, so a freshly loaded record is not treated as
                // changed.
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                if (!pfUdo.CanDelete())
                {
                    // The code field is made not editable through its auto-managed attribute
                    // whenever the record cannot be deleted, and editable again otherwise.
                    form.Items.Item("rscCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    form.Items.Item("rscCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                }
            }
        }

        private bool ResourcePropertyUsedInResource(string resourcePropertyCode)
        {
            // Builds a parameterized query that selects Code from @DORBEFEN_RSC1 and filters on
            // U_PrpCode, with the single parameter bound to resourcePropertyCode.
            Core.DI.Database.QueryManager qm = new Core.DI.Database.QueryManager();
            qm.SimpleTableName = "@DORBEFEN_RSC1";
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("U_PrpCode");
            // True when at least one row of @DORBEFEN_RSC1 has this code in U_PrpCode.
            using (var rs = qm.ExecuteSimpleParameters("", new object[] { resourcePropertyCode }))
            {
                // Returning from inside the using block still disposes the recordset.
                if (rs.RecordCount >= 1)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Limits all these data events to the resource property form type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceProp";
        }
    }
}
