/*
 * Reacts to add, update and delete events on forms of type "62". Successful adds and deletes
 * refresh inventory lines and run a costing resync. Updates compare the warehouse's BinActivat
 * flag, read before and after the save, to decide whether the menu must be rebuilt. The two flags
 * live in instance fields, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter for the
 * comparison to mean anything. After an update, the resync runs only when the OADM AutoITW setting
 * is not "Y".
 */
using CylaLia.ProcessForce.API.DynamicCosting.Synchronization;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.AppEngine.Jobs;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses
{
    [EnableEvent("62")]
    public partial class WarehousesDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Inventory lines are refreshed with empty and null arguments before the costing sync,
            // which then runs only if the add succeeded.
            ItemDetailsQueries.UpdateInventoryLines(string.Empty, null);
            Synchronize(ref businessObjectInfo);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Reads the stored BinActivat value before the save commits, and
                // IsBinLocationsActive yields false if the read fails.
                _updateBefore = IsBinLocationsActive(ref businessObjectInfo);
            }
            catch
            {
            }
        }

        /// <summary>
        /// These fields are shared by the before and after update handlers of this instance and
        /// hold BinActivat as read at each point.
        /// </summary>
        private bool _updateBefore = false;
        private bool _updateAfter = false;

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                _updateAfter = IsBinLocationsActive(ref businessObjectInfo);
                // For example, false before and true after means bin locations were just switched
                // on, so RebuildMenu becomes true; equal values set it to false.
                if (_updateBefore != _updateAfter)
                    RebuildMenu = true;
                else
                    RebuildMenu = false;
            }
            catch
            {
            }
            finally
            {
                // Both flags are reset so that a later update whose before-handler did not run
                // compares against false rather than a stale value.
                _updateBefore = false;
                _updateAfter = false;
            }

            // AutoITW "Y" in OADM skips the resync only for updates; the add and delete handlers
            // call Synchronize unconditionally.
            if (!IsAutoItemWarehouseOptionEnabled())
            {
                Synchronize(ref businessObjectInfo);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            ItemDetailsQueries.UpdateInventoryLines(string.Empty, null);
            Synchronize(ref businessObjectInfo, false);
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from form type "62" reach the handlers above.
            return businessObjectInfo.FormTypeEx == "62";
        }

        private bool IsAutoItemWarehouseOptionEnabled()
        {
            var oQM = new QueryManager();
            oQM.SimpleTableName = "OADM";
            oQM.SetSimpleResultFields(new[] { "AutoITW" });

            using (var oRS = oQM.ExecuteSimpleParameters(""))
            {
                if (oRS.RecordCount == 0)
                    return false;
                // With no OADM row the option counts as disabled, so updates still resync.
                return oRS.Fields.Item("AutoITW").Value == "Y";
            }
        }

        private void Synchronize(ref PBusinessObjectInfo businessObjectInfo, bool addOrUpdateMode = true)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                // When the data layer is not Ready, three status messages are shown and the sync
                // is abandoned.
                if (DataLayer.GetLayerState("") != DataLayerState.Ready)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                    return;
                }

                // The costing sync is passed to ExecuteIfJobIsDisabled under the
                // RestoreItemCostingEventBusJob name rather than being called directly.
                AEJobManager.ExecuteIfJobIsDisabled(string.Empty, "ProcessForce", "RestoreItemCostingEventBusJob", (() =>
                {
                    CylaLia.ProcessForce.API.DynamicCosting.Synchronization.ItemCostingDbSynchronizer.SynchronizeCosting(string.Empty, "");
                }), true);
            }
        }

        private bool IsBinLocationsActive(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSources dataSource = form.DataSources;
            DBDataSources dBDataSources = dataSource.DBDataSources;
            // The warehouse code comes from row 0 of the form's OWHS data source and serves only
            // as the key; BinActivat itself is read from the database.
            DBDataSource dBDataSource = dBDataSources.Item("OWHS");
            try
            {
                var qm = new QueryManager { SimpleTableName = "OWHS" };

                qm.SetSimpleResultFields(new[] { "BinActivat" });
                qm.SetSimpleWhereFields(new[] { "WhsCode" });

                using (var rs = qm.ExecuteSimpleParameters("", dBDataSource.GetValue("WhsCode", 0).Trim()))
                {
                    if (rs.RecordCount == 0)
                        return false;
                    return rs.Fields.Item("BinActivat").Value == "Y";
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                // The four COM objects obtained above are released in reverse order, whether the
                // query returned or threw.
                Memory.ReleaseComObject(dBDataSource);
                Memory.ReleaseComObject(dBDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }

        public WarehousesDataEventHandler()
               : base()
        {
        }
    }
}
