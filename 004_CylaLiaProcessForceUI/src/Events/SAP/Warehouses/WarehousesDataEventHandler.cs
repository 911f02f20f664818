/*
 * Handles data events for form type "62": after a successful add, update or delete it refreshes
 * inventory lines and starts an item costing synchronization. The update-before and update-after
 * handlers work as a pair. Each reads the bin-activation flag stored in OWHS for the form's
 * warehouse code, and a change between the two readings sets RebuildMenu. On update,
 * synchronization is skipped when the company-wide AutoITW option is "Y".
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.DynamicCosting.Synchronization;
using CylaLia.ProcessForce.API.Queries.Query;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses
{
    [Log]
    [EnableEvent("62")]
    public class WarehousesDataEventHandler : ApplicationDataEvent
    {
        public WarehousesDataEventHandler() { }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Inventory lines are refreshed before synchronizing, so costing runs against the
            // updated lines.
            ItemDetailsQueries.UpdateInventoryLines();
            Synchronize(ref businessObjectInfo);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Captures the flag as stored before the update. A thrown exception is swallowed
                // and leaves the field as it was.
                _updateBefore = IsBinLocationsActive(ref businessObjectInfo);
            }
            catch
            {
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                _updateAfter = IsBinLocationsActive(ref businessObjectInfo);
                // Example: a flag of false before and true after sets RebuildMenu to true, while
                // two equal readings set it to false.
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
                // Both flags are reset even when the query threw, so the next update pair starts
                // from false.
                _updateBefore = false;
                _updateAfter = false;
            }

            // Updates synchronize only while AutoITW is not "Y". An unreadable or missing setting
            // counts as not enabled.
            if (!IsAutoItemWarehouseOptionEnabled())
                Synchronize(ref businessObjectInfo);
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            ItemDetailsQueries.UpdateInventoryLines();
            Synchronize(ref businessObjectInfo, false);
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Restricts every handler in this class to form type "62".
            return businessObjectInfo.FormTypeEx == "62";
        }

        private bool IsAutoItemWarehouseOptionEnabled()
        {
            var qm = new QueryManager
            {
                SimpleTableName = "OADM"
            };
            qm.SetSimpleResultFields(new[] { "AutoITW" });
            // No where fields are set, so this reads AutoITW from the OADM result. An empty result
            // returns false.
            using (var recordSet = qm.ExecuteSimpleParameters(""))
                if (recordSet.RecordCount != 0)
                    if (recordSet.Fields.Item("AutoITW").Value == "Y")
                        return true;
                    else
                        return false;
                else
                    return false;
        }

        private void Synchronize(ref PBusinessObjectInfo businessObjectInfo, bool addOrUpdateMode = true)
        {
            // Failed add, update or delete actions never trigger synchronization.
            if (!businessObjectInfo.ActionSuccess)
            {
                return;
            }

            // Without an initialized data layer, three status-bar errors are shown and nothing is
            // synchronized.
            if (DataLayer.GetLayerState() != DataLayerState.Initialized)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                return;
            }

            var jobName = "RestoreItemCostingEventBusJob";

            // SynchronizeCosting is passed as a callback along with the job name, so whether it
            // runs is decided inside AEJobManager.
            CylaLia.Core.AppEngine.Jobs.AEJobManager.ExecuteIfJobIsDisabled(String.Empty, "ProcessForce", jobName, () =>
            {
                ItemCostingDbSynchronizer.SynchronizeCosting(String.Empty);
            });
        }

        private bool IsBinLocationsActive(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var dataSources = form.DataSources;
            var dbDataSources = dataSources.DBDataSources;
            // WhsCode is taken from row 0 of this data source and trimmed before being used as the
            // query parameter.
            var dbData = dbDataSources.Item("OWHS");
            try
            {
                var qm = new QueryManager
                {
                    SimpleTableName = "OWHS"
                };
                qm.SetSimpleResultFields(new[] { "BinActivat" });
                qm.SetSimpleWhereFields(new[] { "WhsCode" });
                using (var recordSet = qm.ExecuteSimpleParameters("", dbData.GetValue("WhsCode", 0).Trim()))
                    if (recordSet.RecordCount != 0)
                        if (recordSet.Fields.Item("BinActivat").Value == "Y")
                            return true;
                        else
                            return false;
                    else
                        return false;
            }
            catch
            {
                // Any failure reading the flag is treated as bins not active.
                return false;
            }
            finally
            {
                // COM objects are released in reverse order of acquisition inside finally, so they
                // are released on every return path.
                Memory.ReleaseComObject(dbData);
                Memory.ReleaseComObject(dbDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(form);
            }
        }
    }
}
