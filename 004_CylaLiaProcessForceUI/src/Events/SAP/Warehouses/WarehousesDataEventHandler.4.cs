/*
 * Handles data events on the warehouse form (form type "62") in the SAP Business One UI,
 * refreshing inventory lines and keeping item costing in step with warehouse adds, updates and
 * deletes. Update handling is split across two calls that share the _updateBefore and _updateAfter
 * flags. The before-update handler records whether bin locations were active, and the after-update
 * handler compares that with the saved state to set RebuildMenu, then clears both flags. After an
 * add, a delete, or an update while the company's AutoITW option is off, Synchronize either
 * rebuilds item costing through dynamic costing or synchronizes costing warehouses, depending on
 * configuration.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.Documents.Costing.Synchronization;
using CylaLia.ProcessForce.API.DynamicCosting.Restoration;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Queries.Query;

namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses
{
    [EnableEvent("62")]
    public partial class WarehousesDataEventHandler : ApplicationDataEvent
    {
        public WarehousesDataEventHandler()
               : base()
        {
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Inventory lines are refreshed before the ActionSuccess check inside Synchronize, so
            // this call runs even when the add failed.
            ItemDetailsQueries.UpdateInventoryLines(string.Empty, null);
            Synchronize(ref businessObjectInfo);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception is swallowed here, leaving _updateBefore unchanged. The
                // after-update finally block then resets it to false.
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
                // For example, bin locations off before the save (false) and on after it (true)
                // differ, so RebuildMenu becomes true. Equal states set it back to false.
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
                // Resetting both flags in finally makes every update start from false, so a
                // before-update that failed reads as "not active".
                _updateBefore = false;
                _updateAfter = false;
            }
            // Synchronization after an update runs only when OADM's AutoITW value is not "Y",
            // which includes the case where the query returns no rows.
            if (IsAutoItemWarehouseOptionEnabled() == false)
                Synchronize(ref businessObjectInfo);
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            ItemDetailsQueries.UpdateInventoryLines(string.Empty, null);
            // Passing false selects delete mode. In this mode the rebuild or synchronization runs
            // without checking CostingTools.IsAutomaticAddingWarehousesEnabled.
            Synchronize(ref businessObjectInfo, false);
        }

        public override Boolean HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx equals "62" are handled, which matches the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx == "62";
        }

        /// <summary>
        /// Reads AutoITW from OADM with no filter and uses the first row. An empty result counts as
        /// disabled.
        /// </summary>
        private bool IsAutoItemWarehouseOptionEnabled()
        {
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "OADM";
            qm.SetSimpleResultFields("AutoITW");
            using (CTRecordset rs = qm.ExecuteSimpleParameters(""))
            {
                if (rs.RecordCount == 0)
                {
                    return false;
                }
                return rs.Fields.Item("AutoITW").Value == "Y";
            }
        }
        /// <summary>
        /// Does nothing unless the form action succeeded. With dynamic costing enabled, it requires
        /// a ready data layer and rebuilds item costing with ItemCostingRestorationManager.
        /// Otherwise it synchronizes warehouses through ItemCostingSynchronizer. In add/update
        /// mode, either path runs only if automatic adding of warehouses is enabled; in delete mode
        /// it always runs. Exceptions are registered and shown on the status bar rather than
        /// rethrown.
        /// </summary>
        private void Synchronize(ref PBusinessObjectInfo businessObjectInfo, bool addOrUpdateMode = true)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                if (DynamicCostingDataManager.IsDynamicCostingEnabled())
                {
                    try
                    {
                        // If the data layer is not Ready, three error messages are shown and no
                        // rebuild is attempted.
                        if (CylaLia.Core.DI.Database.DataLayer.GetLayerState() != CylaLia.Core.DI.Database.DataLayerState.Ready)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                            return;
                        }
                        if (addOrUpdateMode && CostingTools.IsAutomaticAddingWarehousesEnabled())
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_ItemCostingRebuildingForWarehouse_Started");
                            using (var itemRestorationManager = new ItemCostingRestorationManager())
                            {
                                // Initialize is called before Restore, and the using block
                                // disposes the manager even if Restore throws.
                                itemRestorationManager.Initialize();
                                itemRestorationManager.Restore(true);
                            }
                            StatusBarTools.DisplayMessage("DORBEFEN_ItemCostingRebuildingForWarehouse_Finished");
                        }
                        else if (!addOrUpdateMode)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_ItemCostingRebuildingForWarehouse_Started");
                            using (var itemRestorationManager = new ItemCostingRestorationManager())
                            {
                                itemRestorationManager.Initialize();
                                itemRestorationManager.Restore(true);
                            }
                            StatusBarTools.DisplayMessage("DORBEFEN_ItemCostingRebuildingForWarehouse_Finished");
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemCostingRebuildingForWarehouse_Failure");
                    }
                }
                else
                {
                    try
                    {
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
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_Warehouses_ItemCostingWarehousesSyncError");
                    }
                }
            }
        }
        /// <summary>
        /// Reads the warehouse code from row 0 of the form's OWHS data source and queries the
        /// stored BinActivat value for that code. "Y" means active, while no row or any query error
        /// gives false.
        /// </summary>
        private bool IsBinLocationsActive(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            DataSource ds = form.DataSources;
            DBDataSources dbds = ds.DBDataSources;
            DBDataSource owhs = dbds.Item("OWHS");
            try
            {
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "OWHS";
                qm.SetSimpleResultFields("BinActivat");
                qm.SetSimpleWhereFields("WhsCode");
                // The code is trimmed before it is used as the WhsCode filter value.
                using (CTRecordset rs = qm.ExecuteSimpleParameters("", owhs.GetValue("WhsCode", 0).Trim()))
                {
                    if (rs.RecordCount == 0)
                    {
                        return false;
                    }
                    return rs.Fields.Item("BinActivat").Value == "Y";

                }
            }
            catch
            {
                return false;
            }
            finally
            {

                // The COM objects are released in the reverse of the order they were obtained,
                // inside finally so they are freed on every return path.
                Memory.ReleaseComObject(owhs);
                Memory.ReleaseComObject(dbds);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(form);
            }


        }
    }
}
