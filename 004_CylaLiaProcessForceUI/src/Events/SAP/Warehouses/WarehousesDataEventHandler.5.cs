/*
 * Reacts to saves of the warehouse form "62" in two ways. Around an update, the before and after
 * hooks each read the warehouse's bin activation from the database. When the two values differ,
 * they raise the static RebuildMenu flag, which the warehouse item handler consumes on the next
 * press of button "1". After add, update or delete, Synchronize keeps item costing in line with
 * the warehouse list. It uses restoration when dynamic costing is on and the warehouse
 * synchronizer otherwise.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.DynamicCosting.Restoration;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.Documents.Costing.Synchronization;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;

namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses
{
    [EnableEvent("62")]
    public partial class WarehousesDataEventHandler : ApplicationDataEvent
    {

        public WarehousesDataEventHandler() { }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Synchronize(ref businessObjectInfo);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Runs before the save is written, so the query still sees the stored bin
                // activation; an error leaves _updateBefore unchanged, which is false after the
                // previous update's reset.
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
                // Read again after the save; example: bin activation stored as N before and Y
                // after gives false versus true, so RebuildMenu becomes true.
                _updateAfter = IsBinLocationsActive(ref businessObjectInfo);
                if (_updateBefore != _updateAfter)
                {
                    RebuildMenu = true;
                }
                else
                {
                    RebuildMenu = false;
                }
            }
            catch
            {
            }
            finally
            {
                // Both snapshots are cleared in every case so the next update starts from false
                // and cannot reuse this update's values.
                _updateBefore = false;
                _updateAfter = false;
            }

            // Item costing is synchronised on update only when the company option AutoITW is not
            // Y; add and delete always call Synchronize.
            if(!this.IsAutoItemWarehouseOptionEnabled())
                Synchronize(ref businessObjectInfo);

        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Synchronize(ref businessObjectInfo, false);
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "62";
        }

        /// <summary>
        /// Reads AutoITW from OADM; no row counts as disabled, and only the value Y counts as
        /// enabled.
        /// </summary>
        private bool IsAutoItemWarehouseOptionEnabled()
        {
            var query = new QueryManager();
            query.SimpleTableName = "OADM";
            query.SetSimpleResultFields("AutoITW");
            using (CTRecordset record = query.ExecuteSimpleParameters())
            {
                if (record.RecordCount == 0)
                {
                    return false;
                }

                return record.Fields.Item("AutoITW").Value == "Y";
            }
        }

        /// <summary>
        /// addOrUpdateMode is true for add and update and false for delete.
        /// </summary>
        private void Synchronize(ref PBusinessObjectInfo businessObjectInfo, bool addOrUpdateMode = true)
        {
            // Nothing is done when the save itself failed, so costing is only touched for changes
            // that reached the database.
            if (!businessObjectInfo.ActionSuccess)
            {
                return;
            }

            if (DynamicCostingDataManager.IsDynamicCostingEnabled())
            {
                try
                {
                    // With dynamic costing, work needs the data layer in Correct state; otherwise
                    // three error messages are shown and nothing is rebuilt.
                    if (DataLayer.GetLayerState() != DataLayerState.Correct)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                    }
                    else if (addOrUpdateMode && CostingTools.IsAutomaticAddingWarehousesEnabled())
                    {
                        // Reached on add or update only when automatic warehouse adding is
                        // enabled; the delete branch below repeats the same steps with no such
                        // condition.
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemCostingRebuildingForWarehouse_Started");
                        using (var restorationManager = new ItemCostingRestorationManager())
                        {
                            // Initialize is called before Restore, and the using block disposes
                            // the manager even when Restore throws.
                            restorationManager.Initialize();
                            restorationManager.Restore();
                        }
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemCostingRebuildingForWarehouse_Finished");
                    }
                    else if (!addOrUpdateMode)
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemCostingRebuildingForWarehouse_Started");
                        using (var restorationManager = new ItemCostingRestorationManager())
                        {
                            restorationManager.Initialize();
                            restorationManager.Restore();
                        }
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemCostingRebuildingForWarehouse_Finished");
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is registered and shown, followed by a failure status message;
                    // the data event itself is not cancelled.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCostingRebuildingForWarehouse_Failure");
                }
            }
            else
            {
                try
                {
                    // Without dynamic costing, the same rule applies: add or update needs
                    // automatic warehouse adding, delete always runs SynchronizeWarehouses.
                    if (addOrUpdateMode && CostingTools.IsAutomaticAddingWarehousesEnabled())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_Warehouses_ItemCostingWarehousesSyncStarted");
                        new ItemCostingSynchronizer(string.Empty).SynchronizeWarehouses();
                        StatusBarTools.DisplayMessage("DORBEFEN_Warehouses_ItemCostingWarehousesSyncCompleted");
                    }
                    else if (!addOrUpdateMode)
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_Warehouses_ItemCostingWarehousesSyncStarted");
                        new ItemCostingSynchronizer(string.Empty).SynchronizeWarehouses();
                        StatusBarTools.DisplayMessage("DORBEFEN_Warehouses_ItemCostingWarehousesSyncCompleted");
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Warehouses_ItemCostingWarehousesSyncError");
                }
            }
        }

        /// <summary>
        /// Looks up BinActivat in OWHS for the warehouse code in row 0 of the form's OWHS data
        /// source and returns true only for Y; a missing row or any error gives false.
        /// </summary>
        private bool IsBinLocationsActive(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.DBDataSources dbDataSources = dataSource.DBDataSources;
            SAPbouiCOM.DBDataSource dbDataSource = dbDataSources.Item("OWHS");
            try
            {
                var query = new QueryManager();
                query.SimpleTableName = "OWHS";
                query.SetSimpleResultFields("BinActivat");
                query.SetSimpleWhereFields("WhsCode");
                using (CTRecordset record =
                    query.ExecuteSimpleParameters(dbDataSource.GetValue("WhsCode", 0).Trim()))
                {
                    if (record.RecordCount == 0)
                    {
                        return false;
                    }

                    return record.Fields.Item("BinActivat").Value == "Y";
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                // COM objects are released in reverse order of acquisition, whether the query
                // succeeded or not.
                Memory.ReleaseComObject(dbDataSource);
                Memory.ReleaseComObject(dbDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }
    }
}
