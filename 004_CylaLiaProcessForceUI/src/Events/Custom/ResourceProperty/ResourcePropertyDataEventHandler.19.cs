/*
 * Handles SAP Business One form data events for the resource property form. Before an add or an
 * update, it builds an object from the form's contents and lets that object's result decide
 * whether the event goes ahead. After an update, it reports the outcome to that same object,
 * reloads the form and sets a "Load" user data flag. Before a delete, it cancels when the object
 * says it cannot be deleted. After a load, it refreshes the form and locks the code field in that
 * case. The update pair shares resourcePropUdo, so OnFormDataUpdateAfter depends on
 * OnFormDataUpdateBefore having run first on this handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    internal partial class ResourcePropertyDataEventHandler : ApplicationDataEvent
    {
        public ResourcePropertyDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Builds a new object from the current form and passes the boolean from
        /// LoadToFormBeforeAdd to SetBubbleEvent, so false cancels the add. If that call throws,
        /// the catch only writes a translated error to the status bar and this method sets no
        /// bubble flag.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IResourceProperty resourcePropUdo = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Update) as IResourceProperty);
            (resourcePropUdo as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                this.SetBubbleEvent((resourcePropUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // Assigns the shared field rather than a local, so that OnFormDataUpdateAfter can pass
            // the update outcome to this same object.
            resourcePropUdo = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Update) as IResourceProperty);
            (resourcePropUdo as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                this.SetBubbleEvent((resourcePropUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Reuses resourcePropUdo from OnFormDataUpdateBefore, passing it ActionSuccess before
        /// reloading. The target here is the application's active form, not
        /// businessObjectInfo.CurrentForm.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            (resourcePropUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            (resourcePropUdo as API.Core.UIUDOBean).LoadToForm(currentForm);

            // Item("Load") throws when the data source does not exist yet. The catch then adds it
            // as a short number of size 5 and sets it, so the flag ends as "1" on both paths.
            try
            {
                currentForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
                currentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                currentForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Builds its own local object; the shared field used by the update pair is not touched
            // here.
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            IResourceProperty resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Update);
            try
            {
                // Freezing stops redraws while the form is read. The finally block unfreezes it
                // even when loading or CanDelete throws.
                form.Freeze(true);
                (resourcePropUdo as API.Core.UIUDOBean).LoadFromForm(form);
                // A false CanDelete cancels the delete and shows the object's ErrorDescription.
                // Any exception also cancels it, with the exception message.
                if (!resourcePropUdo.CanDelete())
                {
                    this.SetBubbleEvent(false, resourcePropUdo.ErrorDescription);
                }
            }
            catch (Exception ex)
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
            Form form = businessObjectInfo.CurrentForm;
            IResourceProperty resourcePropUdo = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Update) as IResourceProperty);
            (resourcePropUdo as API.Core.UIUDOBean).LoadFromForm(form);
            (resourcePropUdo as API.Core.UIUDOBean).LoadToForm(form);
            // In view mode, both the form mode and the code field are left unchanged. Otherwise
            // the form is put into OK mode after the reload.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE;
                // rscCodBox is made editable only when CanDelete returns true.
                if (!resourcePropUdo.CanDelete())
                {
                    form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            }
        }

        private bool ResourcePropertyUsedInResource(string resourcePropertyCode)
        {
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_RSC1";
            queryManager.SetSimpleResultFields(new string[] { "Code" });
            queryManager.SetSimpleWhereFields(new string[] { "U_PrpCode" });
            using (CTRecordset rs = queryManager.ExecuteSimpleParameters(string.Empty, new object[] { resourcePropertyCode }))
            {
                // One or more rows in @DORBEFEN_RSC1 with this property code count as in use.
                if (rs.RecordCount >= 1)
                {
                    return true;
                }
            }
            // Reached only when the recordset has no rows. The using block disposes the recordset
            // before either return.
            return false;
        }

        /// <summary>
        /// Only forms of type DORBEFEN_ResourceProp are handled, which matches the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
            => businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceProp";
    }
}
