/*
 * Refreshes item costing after add, update and delete events on forms of type "62". Add and delete
 * first call UpdateInventoryLines and then Synchronize. Update compares the BinActivat value read
 * before and after the save to set RebuildMenu, and synchronizes only when the OADM AutoITW option
 * is not "Y". Synchronize restores costing through ItemCostingRestorationManager when dynamic
 * costing is enabled, and otherwise syncs warehouses through ItemCostingSynchronizer, reporting
 * progress and errors on the status bar. The _updateBefore and _updateAfter fields carry state
 * from the before-update event to the after-update event, so the two events work as a pair.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses
{
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
    using CylaLia.ProcessForce.API.DynamicCosting.Restoration;
    using CylaLia.ProcessForce.API.Documents.Costing;
    using CylaLia.ProcessForce.API.Documents.Costing.Synchronization;
    using SAPbouiCOM;

    /// <summary>
    /// The attribute and HandleEvent both tie this handler to form type "62".
    /// </summary>
    [EnableEvent("62")]
    public class WarehousesDataEventHandler : ApplicationDataEvent
    {
        public WarehousesDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// After an add, inventory lines are updated before Synchronize runs in add/update mode, so
        /// a restore or sync happens only when automatic warehouse adding is enabled.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            API.Queries.Query.ItemDetailsQueries.UpdateInventoryLines();
            this.Synchronize(ref businessObjectInfo);
        }

        /// <summary>
        /// Records the bin-activation flag as stored in the database before the save; an exception
        /// leaves _updateBefore unchanged.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                _updateBefore = this.IsBinLocationsActive(ref businessObjectInfo);
            }
            catch { };
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                _updateAfter = this.IsBinLocationsActive(ref businessObjectInfo);

                // Example: a warehouse stored with BinActivat "N" and saved as "Y" gives false
                // then true, so RebuildMenu becomes true; a save that keeps the flag sets it to
                // false.
                if (this._updateBefore != this._updateAfter)
                    this.RebuildMenu = true;
                else
                    this.RebuildMenu = false;
            }
            catch { }
            finally
            {
                // Both flags are reset after every update, even when the check threw, so the next
                // update starts from false.
                this._updateBefore = false;
                this._updateAfter = false;
            }

            // Synchronization is skipped when AutoITW is "Y"; when the OADM query returns no rows
            // the option counts as disabled and synchronization runs.
            if (!this.IsAutoItemWarehouseOptionEnabled())
            {
                this.Synchronize(ref businessObjectInfo);
            }
        }

        /// <summary>
        /// Passing false makes Synchronize rebuild or sync regardless of the automatic-adding
        /// setting.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            API.Queries.Query.ItemDetailsQueries.UpdateInventoryLines();
            this.Synchronize(ref businessObjectInfo, false);
        }

        /// <summary>
        /// Filters on FormTypeEx, so this handler ignores events from other form types.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "62";
        }

        /// <summary>
        /// Reads the AutoITW column from OADM through a simple QueryManager query; returns true
        /// only for the exact value "Y", and false when no row comes back.
        /// </summary>
        private bool IsAutoItemWarehouseOptionEnabled()
        {
            QueryManager queries = new QueryManager();

            queries.SimpleTableName = "OADM";
            queries.SetSimpleResultFields("AutoITW");
            using (CTRecordset values = queries.ExecuteSimpleParameters())
            {
                if (values.RecordCount == 0)
                    return false;
                return values.Fields.Item("AutoITW").Value == "Y";
            }
        }

        /// <summary>
        /// Does nothing unless the triggering action succeeded. With addOrUpdateMode true, work
        /// runs only when CostingTools reports automatic warehouse adding as enabled; with false it
        /// always runs. Exceptions are registered through ExceptionHandler and followed by a
        /// failure message, so they do not reach the event caller.
        /// </summary>
        private void Synchronize(ref PBusinessObjectInfo businessObjectInfo, bool addOrUpdateMode = true)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                if (DynamicCostingDataManager.IsDynamicCostingEnabled())
                {
                    try
                    {
                        // Dynamic costing needs the data layer; when its state is anything but Ok,
                        // three error messages are shown and no restore is attempted.
                        if (Core.DI.Database.DataLayer.GetLayerState() != Core.DI.Database.DataLayerState.Ok)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                            return;
                        }
                        if (addOrUpdateMode && CostingTools.IsAutomaticAddingWarehousesEnabled())
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_ItemCostingRebuildingForWarehouse_Started");

                            // Initialize is called before Restore, which runs with
                            // updateOnlyNewItems set to true; the using block disposes the manager
                            // even if Restore throws.
                            using (var itemCostingRestorationManager = new ItemCostingRestorationManager())
                            {
                                itemCostingRestorationManager.Initialize();
                                itemCostingRestorationManager.Restore(updateOnlyNewItems: true);
                            }

                            StatusBarTools.DisplayMessage("DORBEFEN_ItemCostingRebuildingForWarehouse_Finished");
                        }
                        else if (!addOrUpdateMode)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_ItemCostingRebuildingForWarehouse_Started");

                            using (var itemCostingRestorationManager = new ItemCostingRestorationManager())
                            {
                                itemCostingRestorationManager.Initialize();
                                itemCostingRestorationManager.Restore(updateOnlyNewItems: true);
                            }

                            StatusBarTools.DisplayMessage("DORBEFEN_ItemCostingRebuildingForWarehouse_Finished");
                        }
                    }
                    catch (System.Exception exc)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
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

                            // Without dynamic costing, warehouses are synchronized through an
                            // ItemCostingSynchronizer constructed with an empty string.
                            ItemCostingSynchronizer itemCostingSynchronizer = new ItemCostingSynchronizer(string.Empty);
                            itemCostingSynchronizer.SynchronizeWarehouses();

                            StatusBarTools.DisplayMessage("DORBEFEN_Warehouses_ItemCostingWarehousesSyncCompleted");
                        }
                        else if (!addOrUpdateMode)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_Warehouses_ItemCostingWarehousesSyncStarted");

                            ItemCostingSynchronizer itemCostingSynchronizer = new ItemCostingSynchronizer(string.Empty);
                            itemCostingSynchronizer.SynchronizeWarehouses();

                            StatusBarTools.DisplayMessage("DORBEFEN_Warehouses_ItemCostingWarehousesSyncCompleted");
                        }
                        
                    }
                    catch (System.Exception exc)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_Warehouses_ItemCostingWarehousesSyncError");
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the warehouse by the trimmed WhsCode in row 0 of the form's OWHS data source
        /// and returns true only when the stored BinActivat is "Y"; no matching row or any
        /// exception gives false.
        /// </summary>
        private bool IsBinLocationsActive(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            var dataSource = form.DataSources;
            var dbDataSources = dataSource.DBDataSources;
            var dbDataSource = dbDataSources.Item("OWHS");
            try
            {
                QueryManager queries = new QueryManager();
                queries.SimpleTableName = "OWHS";
                queries.SetSimpleResultFields("BinActivat");
                queries.SetSimpleWhereFields("WhsCode");
                using (CTRecordset values = queries.ExecuteSimpleParameters(string.Empty, dbDataSource.GetValue("WhsCode", 0).Trim()))
                {
                    if (values.RecordCount == 0)
                        return false;
                    if (values.Fields.Item("BinActivat").Value == "Y")
                        return true;
                    else
                        return false;
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                // The COM objects taken from the form are released in reverse order of
                // acquisition, whichever path the method returns by.
                Memory.ReleaseComObject(dbDataSource);
                Memory.ReleaseComObject(dbDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }
    }
}
