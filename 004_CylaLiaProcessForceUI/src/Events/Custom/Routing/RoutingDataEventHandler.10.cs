/*
 * Handles the SAP Business One UI data events for the routing form: before an add or update it
 * copies three helper data tables into their DB data sources, loads a routing document from the
 * form and validates it, cancelling the event with a message on failure. The update path keeps the
 * form and document in the shared fields tmpForm and tmpRtgUdo, so OnFormDataUpdateBefore must run
 * before OnFormDataUpdateAfter, which calls AfterUpdate on that same instance and reloads the
 * form. After a successful add or delete, the operation code combo box is emptied, and after a
 * load the form is moved from update mode back to OK mode.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    using System;
    using System.Collections.Generic;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.Routing;

    [EnableEvent("DORBEFEN_Routing")]
    partial class RoutingDataEventHandler : ApplicationDataEvent
    {
        public RoutingDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Before the add is committed, the form data is turned into a routing document and
        /// checked; any failure cancels the add through SetBubbleEvent.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            //No Need to catch exceptions - thrown exceptions are handled on higher level
            var form = businessObjectInfo.CurrentForm;
            // The freeze is released in the finally block, so the form is unfrozen whether the add
            // passes, is cancelled or throws.
            form.Freeze(true);
            try
            {
                // A new routing document is filled from the form, not read from the database.
                var currentRouting = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting);

                //Copy Data to Datasources
                var operationResourcePropertiesTable = form.DataSources.DataTables.Item("OprRPrDT");
                var routingOperationResourcePropertiesDbDs = form.DataSources.DBDataSources.Item(IRoutingOperationResourceProperty.TableNameWithDbPrefix);
                // Links each resource property row to its routing, operation, operation resource
                // and property code.
                var RoutingOperationResourcePropertiesUdoColumns = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                // All three copies run before LoadFromForm, so the document is read from DB data
                // sources that already hold the data table rows.
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(operationResourcePropertiesTable, routingOperationResourcePropertiesDbDs, RoutingOperationResourcePropertiesUdoColumns);

                var operationResourcesTable = form.DataSources.DataTables.Item("OprRscDT");
                var routingOperationResourcesDbDs = form.DataSources.DBDataSources.Item(IRoutingOperationResource.TableNameWithDbPrefix);
                var RoutingOperationResourcesUdoColumns = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(operationResourcesTable, routingOperationResourcesDbDs, RoutingOperationResourcesUdoColumns);

                var operationPropertiesTable = form.DataSources.DataTables.Item("OprPrpDT");
                var routingOperationPropertiesDbDs = form.DataSources.DBDataSources.Item(IRoutingOperationProperty.TableNameWithDbPrefix);
                // Unlike the two lists above, this one has no operation resource column, as these
                // rows hang directly on an operation.
                var RoutingOperationPropertiesUdoColumns = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(operationPropertiesTable, routingOperationPropertiesDbDs, RoutingOperationPropertiesUdoColumns);

                (currentRouting as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);

                // A false result cancels the add and shows the document's ErrorDescription.
                if (!(currentRouting as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, currentRouting.ErrorDescription);
            }
            catch (ResourceTimesNotValidException exception)
            {
                // All four catch blocks cancel the add with the exception message, so the specific
                // ones behave exactly like the general Exception catch.
                SetBubbleEvent(false, exception.Message);
            }
            catch (OperationResourceInvalidCycleValueException exception)
            {
                SetBubbleEvent(false, exception.Message);
            }
            catch (UDOException exception)
            {
                SetBubbleEvent(false, exception.Message);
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
        /// Only a successful add is post-processed; because the record is already saved, errors
        /// here go to the status bar instead of cancelling anything.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            //No Need to catch exceptions - thrown exceptions are handled on higher level
            if (businessObjectInfo.ActionSuccess)
            {
                // The combo box is emptied first, so it is cleared even if the code below throws.
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);

                // Overwrites the fields shared with the update handlers.
                tmpForm = businessObjectInfo.CurrentForm;
                tmpForm.Freeze(true);

                tmpRtgUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting);
                try
                {
                    (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm);

                    // AfterAdd only runs when LoadToFormBeforeUpdate succeeds; ActionSuccess is
                    // always true inside this branch.
                    if ((tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                    {
                        (tmpRtgUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                    }
                }
                catch (Exception exception)
                {
                    // The message is shown briefly as an error on the status bar.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exception.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
            }
            // Runs whether or not the add succeeded.
            businessObjectInfo.CurrentForm.Freeze(false);
        }

        /// <summary>
        /// Mirrors the add check but validates with LoadToFormBeforeUpdate, and keeps the document
        /// in tmpRtgUdo for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            //No Need to catch exceptions - thrown exceptions are handled on higher level
            tmpForm = businessObjectInfo.CurrentForm;
            tmpForm.Freeze(true);
            try
            {
                // Kept in a field rather than a local so the after-update handler works on this
                // same instance.
                tmpRtgUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting);

                //Copy Data to Datasources
                var operationResourcePropertiesTable = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                var routingOperationResourcePropertiesDbDs = tmpForm.DataSources.DBDataSources.Item(IRoutingOperationResourceProperty.TableNameWithDbPrefix);
                var RoutingOperationResourcePropertiesUdoColumns = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(operationResourcePropertiesTable, routingOperationResourcePropertiesDbDs, RoutingOperationResourcePropertiesUdoColumns);

                var operationResourcesTable = tmpForm.DataSources.DataTables.Item("OprRscDT");
                var routingOperationResourcesDbDs = tmpForm.DataSources.DBDataSources.Item(IRoutingOperationResource.TableNameWithDbPrefix);
                var RoutingOperationResourcesUdoColumns = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(operationResourcesTable, routingOperationResourcesDbDs, RoutingOperationResourcesUdoColumns);

                var operationPropertiesTable = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                var routingOperationPropertiesDbDs = tmpForm.DataSources.DBDataSources.Item(IRoutingOperationProperty.TableNameWithDbPrefix);
                var RoutingOperationPropertiesUdoColumns = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(operationPropertiesTable, routingOperationPropertiesDbDs, RoutingOperationPropertiesUdoColumns);

                (tmpRtgUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tmpForm, true);
                // A false result cancels the update with the document's ErrorDescription.
                if (!(tmpRtgUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                    SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
            }
            catch (ResourceTimesNotValidException exception)
            {
                SetBubbleEvent(false, exception.Message);
            }
            catch (OperationResourceInvalidCycleValueException exception)
            {
                SetBubbleEvent(false, exception.Message);
            }
            catch (Exception exception)
            {
                // Any other exception is shown with the translated "DORBEFEN_UpdateError" text as
                // a prefix, and the update is then cancelled with no further message.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {exception.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
            finally
            {
                // The form is only unfrozen here when the update was cancelled; otherwise it stays
                // frozen until OnFormDataUpdateAfter releases it after reloading.
                if (!GetBubbleEvent())
                {
                    tmpForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Expects tmpRtgUdo to have been set by OnFormDataUpdateBefore for the same update, and
        /// always ends by releasing that handler's freeze.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            //No Need to catch exceptions - thrown exceptions are handled on higher level
            var form = businessObjectInfo.CurrentForm;
            try
            {
                (tmpRtgUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exception)
            {

                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exception.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);

            }

            (tmpRtgUdo as CylaLia.ProcessForce.API.Documents.Routing.Routing).LoadToForm(form);

            try
            {
                // Item throws when the "Load" user data source does not exist yet; the catch then
                // creates it as a short number of size 5 and sets it to "1".
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            // Releases the freeze set in OnFormDataUpdateBefore.
            form.Freeze(false);
        }

        /// <summary>
        /// The routing is loaded from the form and CanDelete decides whether the delete may
        /// proceed; a false result or any exception cancels it.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            //No Need to catch exceptions - thrown exceptions are handled on higher level
            var form = businessObjectInfo.CurrentForm;
            IRouting routing = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing);
            try
            {
                // Freezing inside the try keeps it paired with the unfreeze in the finally block.
                form.Freeze(true);
                (routing as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                if (!routing.CanDelete())
                    SetBubbleEvent(false, routing.ErrorDescription);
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
        /// After a successful delete the operation code choices are cleared, as they belong to the
        /// removed record.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            //No Need to catch exceptions - thrown exceptions are handled on higher level
            if (businessObjectInfo.ActionSuccess)
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
        }

        /// <summary>
        /// Nothing is needed before a load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Rebuilds the form's extra content from the loaded record; exceptions are rethrown so
        /// they reach the caller, while the finally block still restores the mode and unfreezes.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            //No Need to catch exceptions - thrown exceptions are handled on higher level
            var currentRouting = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting);
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (currentRouting as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (currentRouting as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch
            {
                throw;
            }
            finally
            {
                // If the form is in update mode after loading, it is set back to OK mode so the
                // freshly loaded record is not shown as changed.
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only events from forms of type "DORBEFEN_Routing" reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            //No Need to catch exceptions - thrown exceptions are handled on higher level
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";
        }

        /// <summary>
        /// Looks up the form by its UID, removes every entry from the "rtgOprCbx" combo box, then
        /// clears its bound user data source.
        /// </summary>
        private void ResetOperationCodeComboBox(string formUid)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUid);
            var combobox = form.Items.Item("rtgOprCbx").Specific as SAPbouiCOM.ComboBox;
            while (combobox.ValidValues.Count != 0)
            {
                // Always removing index 0 works because the remaining values shift down; with
                // three values the loop runs three times and stops at a count of zero.
                combobox.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }
            form.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = string.Empty;
        }
    }
}
