/*
 * Handles UI events for form type "150". On load it reshapes the form, opens or creates a linked
 * preferred-vendors record on a click, and records edits per form. Before the form loads, it may
 * add a costing folder, merges an XML layout through FormUpdater, and stacks controls under
 * existing anchors; a resize repeats part of that positioning. Validate-after and
 * combo-select-after events copy edited values from the "OITM" and "OITW" data sources into
 * ItemCostStatus, ItemInventoryDataStatus and ItemPlaningDataStatus on ItemMasterDataForm. Those
 * are dictionaries keyed by form UID, and each entry is created on first use. COM objects fetched
 * step by step from the UI API are handed to Memory.ReleaseComObject in finally blocks, mostly in
 * reverse order of fetching.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Queries.ItemDetails;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemMasterData
{
    /// <summary>
    /// Handles events of the item master data form.
    /// </summary>
    [EnableEvent("150")]
    internal partial class ItemMasterDataEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        public ItemMasterDataEventHandler() :
            base()
        {

        }

        /// <summary>
        /// Override of the OnClickBefore method.
        /// Opens the preferred vendors form for the current item.
        /// </summary>
        /// <param name="FormUID">Item master data form UID.</param>
        /// <param name="itemEvent">Incoming event information.</param>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The catch only rethrows, so any exception raised while handling the click reaches
            // the caller unchanged.
            try
            {
                // Only clicks on item "29" are handled here; clicks on any other item pass through
                // without being cancelled.
                if (itemEvent.ItemUID == "29")
                {
                    var currentForm = itemEvent.CurrentForm;
                    try
                    {
                        // In find mode nothing is looked up, created or opened, but the outer
                        // finally still cancels the click.
                        if (currentForm.Mode != BoFormMode.fm_FIND_MODE)
                        {
                            var dataSource = currentForm.DataSources;
                            var dbDataSources = dataSource.DBDataSources;
                            var itemDbDS = dbDataSources.Item("OITM");
                            try
                            {
                                // Row 0 of the "OITM" data source holds the item currently shown
                                // on the form.
                                var itemCode = itemDbDS.GetValue("ItemCode", 0).Trim();
                                // An empty code means no item is loaded. Returning here still runs
                                // both finally blocks, so the data sources are released and the
                                // click is cancelled.
                                if (string.IsNullOrEmpty(itemCode)) return;

                                // An empty result means no preferred-vendors record exists for
                                // this item yet, which selects the create branch below. A
                                // non-empty code selects the open-existing branch.
                                var preferredVendorsCode = GetPreferredVendorsCode(String.Empty, itemCode);

                                if (string.IsNullOrEmpty(preferredVendorsCode))
                                {
                                    // Create branch: builds a new preferred-vendors document for
                                    // the item and seeds one row per vendor listed for the item.
                                    IPreferredVendors oPreferredVendor = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.PFPreferredVendors) as IPreferredVendors;
                                    oPreferredVendor.U_ItemCode = itemCode;

                                    // vendorCodes comes from "ITM2" for the item. vendorCode is
                                    // the item's own "CardCode", which only decides which row is
                                    // marked default.
                                    var vendorCodes = GetPreferredVendors(string.Empty, itemCode);
                                    var vendorCode = itemDbDS.GetValue("CardCode", 0).Trim();
                                    var startDate = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate(String.Empty);
                                    // The validity period runs from the company date to 31
                                    // December of that same year. A company date in any month of
                                    // year Y gives an end date of 31 December of year Y.
                                    var endDate = new DateTime(startDate.Year, 12, 31);

                                    for (int i = 0; i < vendorCodes.Count; i++)
                                    {
                                        // The last existing row is made current and filled, then
                                        // Rows.Add appends another row. With two vendors, the
                                        // first fills the starting row and the second fills the
                                        // row that the first Add appended.
                                        oPreferredVendor.Rows.SetCurrentLine(oPreferredVendor.Rows.Count - 1);
                                        oPreferredVendor.Rows.U_ItemCode = itemCode;
                                        oPreferredVendor.Rows.U_VendorCode = vendorCodes[i];
                                        // Only a vendor equal to the item's "CardCode" gets ytYes.
                                        // If no listed vendor matches, no row is default; if the
                                        // same code appears twice, both rows are default.
                                        oPreferredVendor.Rows.U_IsDefault = (vendorCodes[i] == vendorCode) ? YesNoType.ytYes : YesNoType.ytNo;
                                        // Every seeded row starts with a percentage of 0.0 and the
                                        // same start and end dates.
                                        oPreferredVendor.Rows.U_Percentage = 0.0;
                                        oPreferredVendor.Rows.U_StartDate = startDate;
                                        oPreferredVendor.Rows.U_EndDate = endDate;
                                        oPreferredVendor.Rows.Add();
                                    }

                                    // A non-zero return from Add means the record was not stored.
                                    // A translated error is shown and no form is opened.
                                    if (oPreferredVendor.Add() != 0)
                                    {
                                        StatusBarTools.DisplayErrorMessage("DORBEFEN_PreferredVendors_EntryCouldNotBeAdded");
                                        return;

                                    }

                                    // Opens the record under the Code the document holds after a
                                    // successful Add.
                                    var newJobForm = FormOpener.OpenMasterDataForm("PreferredVendors", oPreferredVendor.Code, ObjectTypes.PFPreferredVendors, false);
                                    // Writes the item form's UID into the opened form's
                                    // "ParentForm" user data source before the data is loaded.
                                    SetParentForm(currentForm.UniqueID, newJobForm);

                                    // A separate, fresh document object is loaded from the opened
                                    // form and then loaded back to it. oPreferredVendor itself is
                                    // not bound to the form.
                                    IPreferredVendors preferredVendor = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.PFPreferredVendors) as IPreferredVendors;

                                    (preferredVendor as UIUDOBean).LoadFromForm(newJobForm);
                                    (preferredVendor as UIUDOBean).LoadToForm(newJobForm);
                                }
                                else
                                {
                                    // Open-existing branch: opens the record found by
                                    // GetPreferredVendorsCode, then applies the same parent link
                                    // and load steps as the create branch.
                                    var newJobForm = FormOpener.OpenMasterDataForm("PreferredVendors", preferredVendorsCode, ObjectTypes.PFPreferredVendors, false);
                                    SetParentForm(currentForm.UniqueID, newJobForm);

                                    IPreferredVendors preferredVendor = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.PFPreferredVendors) as IPreferredVendors;

                                    (preferredVendor as UIUDOBean).LoadFromForm(newJobForm);
                                    (preferredVendor as UIUDOBean).LoadToForm(newJobForm);
                                }
                            }
                            finally
                            {
                                // These three objects are released whether the branch finished,
                                // returned early or threw.
                                Memory.ReleaseComObject(itemDbDS);
                                Memory.ReleaseComObject(dbDataSources);
                                Memory.ReleaseComObject(dataSource);
                            }
                        }
                    }
                    finally
                    {
                        // Cancels default processing of every click on item "29", in any form
                        // mode, whether or not a form was opened.
                        SetBubbleEvent(false);
                        Memory.ReleaseComObject(currentForm);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Override of the OnItemPressedAfter method.
        /// </summary>
        /// <param name="FormUID">Form UID.</param>
        /// <param name="itemEvent">Incoming event information.</param>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Pressing "CostTab" shows pane 10001, the pane AddCostingFolder assigns to that
                // folder. Freezing the form around the change keeps it from redrawing midway.
                if (itemEvent.ItemUID == "CostTab")
                {
                    var form = itemEvent.CurrentForm;
                    var items = form.Items;
                    var costTabItem = items.Item("CostTab");
                    // The folder object is fetched here only so it can be released with the other
                    // objects.
                    var costingFolder = (costTabItem.Specific as Folder);
                    try
                    {
                        form.Freeze(true);
                        form.PaneLevel = 10001;
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(costingFolder);
                        Memory.ReleaseComObject(costTabItem);
                        Memory.ReleaseComObject(items);
                        Memory.ReleaseComObject(form);
                    }
                }

                // Pressing "83" stores whether the item's "ByWh" value is exactly "Y" as
                // IsManagedByWhs. Any other value stores false, and the form's inventory status is
                // created if absent.
                if (itemEvent.ItemUID == "83")
                {
                    if (!ItemMasterDataForm.ItemInventoryDataStatus.ContainsKey(FormUID))
                    {
                        ItemMasterDataForm.ItemInventoryDataStatus.Add(FormUID, new InventoryDataUpdateStatus());
                    }

                    ItemMasterDataForm.ItemInventoryDataStatus[FormUID].IsManagedByWhs = GetBoolValue(GetStringValue(FormUID, "ByWh"));
                }

                // Pressing "preqts" can also switch "shtrcts" on.
                if (itemEvent.ItemUID == "preqts")
                {
                    var form = itemEvent.CurrentForm;
                    var items = form.Items;
                    var preqtsItem = items.Item("preqts");
                    var preqtsCheckBox = (preqtsItem.Specific as CheckBox);
                    var shtrctsItem = items.Item("shtrcts");
                    var shtrctsCheckBox = (shtrctsItem.Specific as CheckBox);
                    try
                    {
                        form.Freeze(true);
                        // Checking "preqts" forces "shtrcts" on. Clearing "preqts" leaves
                        // "shtrcts" as it is.
                        if (preqtsCheckBox.Checked)
                        {
                            shtrctsCheckBox.Checked = true;
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(shtrctsCheckBox);
                        Memory.ReleaseComObject(shtrctsItem);
                        Memory.ReleaseComObject(preqtsCheckBox);
                        Memory.ReleaseComObject(preqtsItem);
                        Memory.ReleaseComObject(items);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private bool BillOfMaterialsContainsItemCode(string itemCodeValue, out string bomCode)
        {
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_BOM1";
            queryManager.SetSimpleResultFields("Code");
            queryManager.SetSimpleWhereFields("U_ItemCode");

            // The using block disposes the record set on both the empty and the found path.
            using (var recSet = queryManager.ExecuteSimpleParameters(string.Empty, itemCodeValue))
            {
                if (recSet.RecordCount == 0)
                {
                    bomCode = "";
                    return false;
                }

                // When several rows match, only the first row's "Code" is returned.
                bomCode = recSet.Fields.Item("Code").Value;
            }
            return true;
        }

        /// <summary>
        /// Returns true when the query lists at least one manufacturing order for the item, and
        /// false when it returns no rows.
        /// </summary>
        private bool ManufacturingOrderContainsItemCode(string itemCodeValue)
        {
            var queryManager = new ItemDetailsBaseQuerties();
            if (queryManager.GetListOfManufacturingOrderWhereItemIsUsed("", itemCodeValue).RecordCount > 0)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Override of the OnPickerClickedBefore method.
        /// Sets the Bill of Materials ChooseFromList conditions.
        /// </summary>
        /// <param name="FormUID">Item master data form UID.</param>
        /// <param name="itemEvent">Incoming event information.</param>
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the picker of "bomTbx" is handled; other pickers keep their existing
            // conditions.
            if (itemEvent.ItemUID == "bomTbx")
            {
                try
                {
                    // The item code comes from ItemMasterDataForm.ItemCodes under the key
                    // ItemMasterDataContextMenuInitializer.FormUid, not under this event's
                    // FormUID. A missing key or an empty code throws, and the catch below reports
                    // it on the status bar instead of rethrowing.
                    itemEvent.CurrentForm.ChooseFromLists.Item("CFL_BillOfMaterials").SetConditions(SetBomCflConditions(ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid]));
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemMasterData_BillOfMaterialsCouldNotBeDisplayedException", ex.Message);
                }
            }
        }

        /// <summary>
        /// Override of the OnValidateAfter method.
        /// </summary>
        /// <param name="FormUID">Form UID.</param>
        /// <param name="itemEvent">Incoming event information.</param>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Nothing is recorded unless the event reports that the item's value actually
                // changed.
                if (itemEvent.ItemChanged)
                {
                    switch (itemEvent.ItemUID)
                    {
                        // Item "64" rebuilds the form's cost status from scratch. A fresh
                        // ItemCostUpdateStatus replaces any earlier one, so earlier per-warehouse
                        // changes are discarded. It then adds one entry, marked changed, for each
                        // non-blank warehouse row.
                        case "64":
                            double itemCost = GetCost(FormUID);
                            var warehouses = GetWarehousesWithCosts(FormUID);
                            if (ItemMasterDataForm.ItemCostStatus.ContainsKey(FormUID))
                            {
                                ItemMasterDataForm.ItemCostStatus[FormUID] = new ItemCostUpdateStatus();
                            }
                            else
                            {
                                ItemMasterDataForm.ItemCostStatus.Add(FormUID, new ItemCostUpdateStatus());
                            }

                            // When the company's "PriceSys" is "Y", each warehouse keeps its own
                            // cost from "OITW"; otherwise every warehouse gets the item-level
                            // cost. With an item cost of 10 and warehouses A at 8 and B at 12, "Y"
                            // gives A 8 and B 12, while any other value gives A 10 and B 10.
                            var valuationMethodByStdPrice = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "OADM", "PriceSys") == "Y";
                            foreach (var whsItemCost in warehouses)
                            {
                                if (valuationMethodByStdPrice)
                                    ItemMasterDataForm.ItemCostStatus[FormUID].WarehouseCostStatus.Add(new ItemWarehouseCostStatus(whsItemCost.Item1, whsItemCost.Item2, true));
                                else
                                    ItemMasterDataForm.ItemCostStatus[FormUID].WarehouseCostStatus.Add(new ItemWarehouseCostStatus(whsItemCost.Item1, itemCost, true));
                            }
                            break;
                        case "248":
                            // Item "248" rebuilds the cost status the same way as "64", but only
                            // when "EvalSystem" is "S".
                            if (GetValuationMethod(FormUID) == "S")
                            {
                                double newItemCost = GetCost(FormUID);
                                var newWarehouses = GetWarehousesWithCosts(FormUID);
                                if (ItemMasterDataForm.ItemCostStatus.ContainsKey(FormUID))
                                {
                                    ItemMasterDataForm.ItemCostStatus[FormUID] = new ItemCostUpdateStatus();
                                }
                                else
                                {
                                    ItemMasterDataForm.ItemCostStatus.Add(FormUID, new ItemCostUpdateStatus());
                                }

                                var valuationMethodByStdPrice = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "OADM", "PriceSys") == "Y";
                                foreach (var whsItemCost in newWarehouses)
                                {
                                    if (valuationMethodByStdPrice)
                                        ItemMasterDataForm.ItemCostStatus[FormUID].WarehouseCostStatus.Add(new ItemWarehouseCostStatus(whsItemCost.Item1, whsItemCost.Item2, true));
                                    else
                                        ItemMasterDataForm.ItemCostStatus[FormUID].WarehouseCostStatus.Add(new ItemWarehouseCostStatus(whsItemCost.Item1, newItemCost, true));
                                }
                            }
                            else if (ItemMasterDataForm.ItemCostStatus.ContainsKey(FormUID))
                            {
                                ItemMasterDataForm.ItemCostStatus.Remove(FormUID);
                            }

                            break;

                        case "28":
                            // The "OITW" data source supplies the warehouse rows that the cost and
                            // inventory updates below read.
                            var itemWarehouseTable = itemEvent.CurrentForm.DataSources.DBDataSources.Item("OITW");
                            // An edit in column "22" updates the cost of one warehouse only.
                            if (itemEvent.ColUID == "22")
                            {
                                // itemEvent.Row is the 1-based matrix row and data source rows are
                                // 0-based, hence Row - 1. With a Size of 3, rows 1 to 3 map to
                                // indexes 0 to 2; Row 4 gives 3, which is not below 3, so it is
                                // skipped.
                                if (GetValuationMethod(FormUID) == "S" && (itemEvent.Row - 1) < itemWarehouseTable.Size)
                                {
                                    string warehouse = itemWarehouseTable.GetValue("WhsCode", itemEvent.Row - 1).TrimEnd();
                                    // A row with a blank warehouse code records no cost.
                                    if (!string.IsNullOrEmpty(warehouse))
                                    {
                                        // The cost is read from the matrix cell at the event row,
                                        // not from the "OITW" data source.
                                        double whsCost = GetWarehouseCost(FormUID, itemEvent);
                                        // With no status yet, a new one is created that holds only
                                        // this warehouse. Unlike items "64" and "248", it does not
                                        // list the other warehouses.
                                        if (!ItemMasterDataForm.ItemCostStatus.ContainsKey(FormUID))
                                        {
                                            ItemMasterDataForm.ItemCostStatus.Add(FormUID, new ItemCostUpdateStatus());
                                            ItemMasterDataForm.ItemCostStatus[FormUID].WarehouseCostStatus.Add(new ItemWarehouseCostStatus(warehouse, whsCost, true));
                                        }
                                        else
                                        {
                                            // The first entry for this warehouse is updated in
                                            // place, otherwise a new entry is appended. Repeated
                                            // edits of the same row therefore keep a single entry
                                            // per warehouse.
                                            var itemWhsCost = ItemMasterDataForm.ItemCostStatus[FormUID].WarehouseCostStatus.Where(x => x.Warehouse == warehouse).FirstOrDefault();
                                            if (itemWhsCost != null)
                                            {
                                                itemWhsCost.IsChanged = true;
                                                itemWhsCost.Cost = whsCost;
                                            }
                                            else
                                            {
                                                ItemMasterDataForm.ItemCostStatus[FormUID].WarehouseCostStatus.Add(new ItemWarehouseCostStatus(warehouse, whsCost, true));
                                            }
                                        }
                                    }
                                }
                            }

                            // This part runs for an edit in any column of "28", not just "22", and
                            // records the row's minimum, maximum and order quantities.
                            if (!ItemMasterDataForm.ItemInventoryDataStatus.ContainsKey(FormUID))
                            {
                                ItemMasterDataForm.ItemInventoryDataStatus.Add(FormUID, new InventoryDataUpdateStatus());
                            }

                            var status = ItemMasterDataForm.ItemInventoryDataStatus[FormUID];
                            // The same 1-based to 0-based bounds check as above keeps GetValue
                            // within the data source.
                            if ((itemEvent.Row - 1) < itemWarehouseTable.Size)
                            {
                                var whsCode = itemWarehouseTable.GetValue("WhsCode", itemEvent.Row - 1).TrimEnd();
                                // These values are parsed with double.Parse in the invariant
                                // culture. An empty or badly formatted value throws and is
                                // rethrown.
                                var minStock = itemWarehouseTable.GetValue("MinStock", itemEvent.Row - 1).TrimEnd();
                                var maxStock = itemWarehouseTable.GetValue("MaxStock", itemEvent.Row - 1).TrimEnd();
                                var minOrder = itemWarehouseTable.GetValue("MinOrder", itemEvent.Row - 1).TrimEnd();
                                MinMaxReqElem elem = null;
                                // WhsElems is keyed by warehouse code, so an existing entry is
                                // overwritten and a new code is added. Each warehouse holds at
                                // most one set of quantities.
                                if (status.WhsElems.TryGetValue(whsCode, out elem))
                                {
                                    elem.MinQty = double.Parse(minStock, CultureInfo.InvariantCulture);
                                    elem.MaxQty = double.Parse(maxStock, CultureInfo.InvariantCulture);
                                    elem.ReqQty = double.Parse(minOrder, CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    elem = new MinMaxReqElem();
                                    elem.MinQty = double.Parse(minStock, CultureInfo.InvariantCulture);
                                    elem.MaxQty = double.Parse(maxStock, CultureInfo.InvariantCulture);
                                    elem.ReqQty = double.Parse(minOrder, CultureInfo.InvariantCulture);
                                    status.WhsElems.Add(whsCode, elem);
                                }
                            }

                            break;
                        case "97":
                        case "123":
                        case "1320002074":
                        case "iLeadTimE":
                        case "104":
                        case "MaxOQtTbx":

                            // Each of these edit fields maps to one "OITM" field. The planning
                            // status for the form is created on first use and then receives the
                            // single value that changed.
                            if (!ItemMasterDataForm.ItemPlaningDataStatus.ContainsKey(FormUID))
                            {
                                ItemMasterDataForm.ItemPlaningDataStatus.Add(FormUID, new ItemPlaningDataUpdateStatus());
                            }

                            var planningStatus = ItemMasterDataForm.ItemPlaningDataStatus[FormUID];
                            switch (itemEvent.ItemUID)
                            {
                                case "97":
                                    // GetDoubleValue yields 0 for an empty or unparsable value, so
                                    // clearing the field records 0 rather than failing.
                                    planningStatus.OrderMultiple = GetDoubleValue(FormUID, "OrdrMulti");
                                    break;
                                case "123":
                                    // GetIntValue likewise yields 0 when the text is not a whole
                                    // number.
                                    planningStatus.LeadTime = GetIntValue(FormUID, "LeadTime");
                                    break;
                                case "1320002074":
                                    planningStatus.ToleranceDays = GetIntValue(FormUID, "ToleranDay");
                                    break;
                                case "iLeadTimE":
                                    // The internal lead time is stored as text; its format is
                                    // checked in OnValidateBefore for "iLeadTimE".
                                    planningStatus.InternalLeadTime = GetStringValue(FormUID, "U_ILeadTime");
                                    break;
                                case "104":
                                    planningStatus.MinimumOrderQuantity = GetDoubleValue(FormUID, "MinOrdrQty");
                                    break;
                                case "MaxOQtTbx":
                                    planningStatus.MaximumOrderQuantity = GetDoubleValue(FormUID, "U_MaxOrdrQty");
                                    break;
                            }
                            break;

                        case "90":
                        case "213":
                        case "88":
                            // Header-level inventory quantities go into the form's inventory
                            // status, which is created if absent. Per-warehouse values come from
                            // the "28" case instead.
                            if (!ItemMasterDataForm.ItemInventoryDataStatus.ContainsKey(FormUID))
                            {
                                ItemMasterDataForm.ItemInventoryDataStatus.Add(FormUID, new InventoryDataUpdateStatus());
                            }

                            switch (itemEvent.ItemUID)
                            {
                                case "90":
                                    ItemMasterDataForm.ItemInventoryDataStatus[FormUID].MinQty = GetDoubleValue(FormUID, "MinLevel");
                                    break;
                                case "213":
                                    ItemMasterDataForm.ItemInventoryDataStatus[FormUID].MaxQty = GetDoubleValue(FormUID, "MaxLevel");
                                    break;
                                case "88":
                                    ItemMasterDataForm.ItemInventoryDataStatus[FormUID].ReqQty = GetDoubleValue(FormUID, "ReorderQty");
                                    break;
                            }
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Override of the OnComboSelectAfter method.
        /// </summary>
        /// <param name="FormUID">Form UID.</param>
        /// <param name="itemEvent">Incoming event information.</param>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var itemUid = itemEvent.ItemUID;
                // Only these five combo boxes feed the planning status; a selection in any other
                // combo box is ignored.
                if (itemUid == "73" || itemUid == "49" || itemUid == "234000004" || itemUid == "36" || itemUid == "iltscpcbx")
                {
                    if (!ItemMasterDataForm.ItemPlaningDataStatus.ContainsKey(FormUID))
                    {
                        ItemMasterDataForm.ItemPlaningDataStatus.Add(FormUID, new ItemPlaningDataUpdateStatus());
                    }

                    var planningStatus = ItemMasterDataForm.ItemPlaningDataStatus[FormUID];
                    switch (itemEvent.ItemUID)
                    {
                        case "73":
                            // The selected value is read back from the "OITM" data source rather
                            // than from the combo box itself.
                            planningStatus.PlaningMethod = GetStringValue(FormUID, "PlaningSys");
                            break;
                        case "49":
                            planningStatus.ProcurementMethod = GetStringValue(FormUID, "PrcrmntMtd");
                            break;
                        case "234000004":
                            planningStatus.ComponentWhs = GetStringValue(FormUID, "CompoWH");
                            break;
                        case "36":
                            // The order interval is stored as an integer and becomes 0 when the
                            // text is not numeric.
                            planningStatus.OrderInterval = GetIntValue(FormUID, "OrdrIntrvl");
                            break;
                        case "iltscpcbx":
                            planningStatus.InternalLeadTimeScope = GetStringValue(FormUID, "U_ILeadTimeScope");
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets string value of the given field from the item data source.
        /// </summary>
        /// <param name="formUid">Form UID.</param>
        /// <param name="fieldName">Field name.</param>
        /// <returns>String value.</returns>
        private string GetStringValue(string formUid, string fieldName)
        {
            // Fetches the form by UID from the application on each call, reads row 0 of "OITM" and
            // trims trailing spaces only, so leading spaces are kept.
            return CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUid)
                .DataSources.DBDataSources.Item("OITM").GetValue(fieldName, 0).TrimEnd();
        }

        /// <summary>
        /// Converts the given Y/N value to boolean.
        /// </summary>
        /// <param name="value">Y/N value.</param>
        /// <returns>Boolean value.</returns>
        private bool GetBoolValue(string value)
        {
            // The comparison is exact and case-sensitive: only "Y" gives true, while "N", "" and
            // "y" give false.
            return value == "Y";
        }

        /// <summary>
        /// Gets integer value of the given field from the item data source.
        /// </summary>
        /// <param name="formUid">Form UID.</param>
        /// <param name="fieldName">Field name.</param>
        /// <returns>Integer value.</returns>
        private int GetIntValue(string formUid, string fieldName)
        {
            // The text is parsed with NumberStyles.Any in the invariant culture, and a failed
            // parse leaves result at 0. For example, "12" gives 12, and "" or "abc" gives 0.
            int.TryParse(GetStringValue(formUid, fieldName)
               , NumberStyles.Any
               , CultureInfo.InvariantCulture,
               out int result);

            return result;
        }

        /// <summary>
        /// Gets double value of the given field from the item data source.
        /// </summary>
        /// <param name="formUid">Form UID.</param>
        /// <param name="fieldName">Field name.</param>
        /// <returns>Double value.</returns>
        private double GetDoubleValue(string formUid, string fieldName)
        {
            // NumberStyles.Float in the invariant culture accepts "1.5" as 1.5. It rejects "1,5"
            // because group separators are not allowed, and that case, like "", gives 0.
            double.TryParse(GetStringValue(formUid, fieldName)
                , NumberStyles.Float
                , CultureInfo.InvariantCulture,
                out double result);

            return result;
        }

        /// <summary>
        /// Overrides the OnFormLoadAfter method.
        /// </summary>
        /// <param name="FormUID">Form UID.</param>
        /// <param name="itemEvent">Form event specification.</param>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // After the form loads, the "iltscpcbx" combo box is set to show descriptions
                // only.
                var form = itemEvent.CurrentForm;
                var items = form.Items;
                var item = items.Item("iltscpcbx");
                ComboBox itemCombobox = item.Specific;
                try
                {
                    // An error while setting ExpandType is swallowed, so the load event still
                    // completes.
                    itemCombobox.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                catch { }
                finally
                {
                    // All four objects are released together through the array overload, after the
                    // swallowed or successful change.
                    Memory.ReleaseComObject(new object[] { itemCombobox, item, items, form });
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Overrides the OnFormDeactivateAfter method.
        /// </summary>
        /// <param name="FormUID">Form UID.</param>
        /// <param name="itemEvent">Form event specification.</param>
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Deactivation passes the form UID to RestoreDeleteMenuItemState, as closing the
                // form also does.
                RestoreDeleteMenuItemState(FormUID);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Overrides the OnFormCloseAfter method.
        /// </summary>
        /// <param name="FormUID">Form UID.</param>
        /// <param name="itemEvent">Form event specification.</param>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                RestoreDeleteMenuItemState(FormUID);

                // Drops this form's entry from ItemMasterDataForm.ItemCodes, the dictionary that
                // OnPickerClickedBefore reads item codes from.
                if (ItemMasterDataForm.ItemCodes.ContainsKey(FormUID))
                {
                    ItemMasterDataForm.ItemCodes.Remove(FormUID);
                }

                // phantomValueChanged is a single flag, not keyed by form UID, and closing any
                // form of this type resets it to false.
                phantomValueChanged = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Overrides the OnFormResizeAfter method.
        /// </summary>
        /// <param name="FormUID">Form UID.</param>
        /// <param name="itemEvent">Form event specification.</param>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Errors from Resize are swallowed so that a failed layout step never stops the
                // resize event, and the form is still released.
                Form form = itemEvent.CurrentForm;
                try
                {
                    Resize(form);
                }
                catch { }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Copies the first row's cflField value from a ChooseFromList result into the cell of
        /// column fieldId in matrix "28" at the event row. It returns early when the table is null,
        /// has no rows, or that value is empty.
        /// </summary>
        private void SetChooseFromListData(DataTable dataTable, PItemEvent itemEvent, string fieldId, string cflField)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                if (dataTable == null) return;
                var rows = dataTable.Rows;
                try
                {
                    // The rows object is released straight after the count check, before the value
                    // is read.
                    if (rows.Count <= 0)
                    {
                        return;
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(rows);
                }

                // Only row 0 of the result is used, so a multi-row selection writes just the first
                // value.
                string itemValue = dataTable.GetValue(cflField, 0).ToString();
                if (string.IsNullOrEmpty(itemValue)) return;

                var items = form.Items;
                var item = items.Item("28");
                var itemMatrix = (item.Specific as Matrix);
                var columns = itemMatrix.Columns;
                var itemColumn = columns.Item(fieldId);
                var cells = itemColumn.Cells;
                // itemEvent.Row is used directly as the 1-based matrix row, unlike the "OITW"
                // reads elsewhere, which subtract one.
                var itemCell = cells.Item(itemEvent.Row);

                try
                {
                    var itemEditText = (itemCell.Specific as EditText);
                    try
                    {
                        // A failed write is swallowed, and every fetched object is still released
                        // in the finally blocks.
                        itemEditText.Value = itemValue;
                    }
                    catch { }
                    finally
                    {
                        Memory.ReleaseComObject(itemEditText);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(itemCell);
                    Memory.ReleaseComObject(cells);
                    Memory.ReleaseComObject(itemColumn);
                    Memory.ReleaseComObject(columns);
                    Memory.ReleaseComObject(itemMatrix);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Header counterpart of SetChooseFromListData: writes the first row's cflField value into
        /// the edit text editTextId, with the same early returns on a null table, zero rows or an
        /// empty value.
        /// </summary>
        private void SetHeaderChooseFromListData(DataTable dataTable, PItemEvent itemEvent, string editTextId, string cflField)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                if (dataTable == null) return;
                var rows = dataTable.Rows;
                try
                {
                    if (rows.Count <= 0)
                    {
                        return;
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(rows);
                }

                string itemValue = dataTable.GetValue(cflField, 0).ToString();
                if (string.IsNullOrEmpty(itemValue)) return;

                var items = form.Items;
                var item = items.Item(editTextId);
                var itemEditText = (item.Specific as EditText);

                try
                {
                    // A failed write is swallowed; the edit text, item and items are released
                    // afterwards regardless.
                    itemEditText.Value = itemValue;
                }
                catch { }
                finally
                {
                    Memory.ReleaseComObject(itemEditText);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Handles the given event
        /// </summary>
        /// <param name="itemEvent">Incoming event information</param>
        /// <returns>Weather to send the event to SAP or not</returns>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only when the event's form type is "150", the same type named in the
            // EnableEvent attribute.
            return (itemEvent.FormTypeEx == "150");
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Sets the form up before it loads: optional costing folder, dimension column
            // visibility, XML layout merge and control positioning.
            Form form = null;
            try
            {
                form = itemEvent.CurrentForm;
                try
                {
                    // When costs are not managed by warehouses, the costing folder is added and
                    // the six dimension columns are hidden (false). Otherwise no folder is added
                    // and the columns are shown (true).
                    if (!CostingTools.CheckItemCostManagedByWarehouses(string.Empty))
                    {
                        AddCostingFolder(form);
                        HideDimensionColumns(form, false);
                    }
                    else
                    {
                        HideDimensionColumns(form, true);
                    }

                    // Merges the layout file into the form under the key "ItmMstData". It runs
                    // before SetCostingControls and the positioning calls, which look their items
                    // up by ID.
                    FormUpdater.UpdateFormEx(form, itemEvent.FormTypeEx, "UI/Forms/SAP/ItemMasterData/DORBEFEN_ItemMasterDataForm.xml", "ItmMstData");
                    SetCostingControls(form);
                    // Each call places the first item under the second, and later calls anchor to
                    // items that earlier calls moved. For example, "94" is placed under
                    // "iLeadTimL" only after "iLeadTimL" has been placed under "1320002076". This
                    // builds two stacked columns that end with "iltscplbl" and "iltscpcbx".
                    ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "1320002076", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimE", "1320002074", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(form, "94", "iLeadTimL", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(form, "104", "iLeadTimE", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(form, "MaxOQtLbl", "94", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(form, "MaxOQtTbx", "104", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(form, "iltscplbl", "MaxOQtLbl", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(form, "iltscpcbx", "MaxOQtTbx", true, true);
                    // "shtrcts" is placed above "1470002294", then "preqts" above "shtrcts", so
                    // "preqts" ends up topmost of the three.
                    ItemPositioning.PositionFirstItemAboveTheSecond(form, "shtrcts", "1470002294", true, true);
                    ItemPositioning.PositionFirstItemAboveTheSecond(form, "preqts", "shtrcts", true, true);
                }
                finally
                {
                    // The form is released even when a positioning call throws; the outer catch
                    // then rethrows.
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Lays out six rows of label, link and edit box, anchored to item "76" for labels and item
        /// "80" for edit boxes. Each row sits one control height plus one below the previous one.
        /// </summary>
        private void SetCostingControls(Form form)
        {
            var items = form.Items;
            var priceDimensionLabelItem = items.Item("76");
            var averagePriceItem = items.Item("80");
            var priceDimensionLabelItemLeft = priceDimensionLabelItem.Left;
            var priceDimensionLabelItemTop = priceDimensionLabelItem.Top;
            // Labels are 20 narrower than "76".
            var priceDimensionLabelItemWidth = priceDimensionLabelItem.Width - 20;
            var priceDimensionLabelItemHeight = priceDimensionLabelItem.Height;
            var averagePriceItemLeft = averagePriceItem.Left;
            var averagePriceItemTop = averagePriceItem.Top;
            var averagePriceItemWidth = averagePriceItem.Width;
            var averagePriceItemHeight = averagePriceItem.Height;
            // Links sit 17 to the left of the edit box column and 1 above the label rows.
            var labelEditBoxLeft = averagePriceItemLeft - 17;
            var labelTop = priceDimensionLabelItemTop - 1;
            var labelHeigth = 13;
            var labelWidth = 14;
            // Worked spacing: if "76" has Top 100 and Height 14, the step is 15. Labels land at
            // 100, 115 and so on up to 175, and links at 99 up to 174. Edit boxes start at the Top
            // of "80" with the same step.
            var ControlHeight = priceDimensionLabelItemHeight + 1;
            // The three lists are parallel by index, so index 0 of each list shares the first row,
            // index 5 the last.
            List<string> labelsIds = new List<string>() { "Dist1Lbl", "Dist2Lbl", "Dist3Lbl", "Dist4Lbl", "Dist5Lbl", "ProjectLbl" };
            List<string> linksIds = new List<string>() { "Dist1Lnk", "Dist2Lnk", "Dist3Lnk", "Dist4Lnk", "Dist5Lnk", "ProjectLnk" };
            List<string> editboxIds = new List<string>() { "Dist1Tbx", "Dist2Tbx", "Dist3Tbx", "Dist4Tbx", "Dist5Tbx", "ProjectTbx" };
            try
            {
                // The running top is reset to a different start before each of the three loops.
                var labelTopCounter = priceDimensionLabelItemTop;
                foreach (var labelId in labelsIds)
                {
                    var item = items.Item(labelId);
                    try
                    {
                        item.Left = priceDimensionLabelItemLeft;
                        item.Top = labelTopCounter;
                        item.Width = priceDimensionLabelItemWidth;
                        item.Height = priceDimensionLabelItemHeight;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(item);
                    }
                    labelTopCounter += ControlHeight;
                }

                labelTopCounter = labelTop;
                foreach (var linkId in linksIds)
                {
                    var item = items.Item(linkId);
                    try
                    {
                        item.Left = labelEditBoxLeft;
                        item.Top = labelTopCounter;
                        // As written, each link gets Width 13 from labelHeigth and Height 14 from
                        // labelWidth.
                        item.Width = labelHeigth;
                        item.Height = labelWidth;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(item);
                    }
                    labelTopCounter += ControlHeight;
                }

                labelTopCounter = averagePriceItemTop;
                foreach (var editboxId in editboxIds)
                {
                    var item = items.Item(editboxId);
                    try
                    {
                        item.Left = averagePriceItemLeft;
                        item.Top = labelTopCounter;
                        item.Width = averagePriceItemWidth;
                        item.Height = averagePriceItemHeight;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(item);
                    }
                    labelTopCounter += ControlHeight;
                }
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }

        private void HideDimensionColumns(Form form, bool visible)
        {
            // Sets the Visible flag of six columns of matrix "28" to the visible argument: true
            // shows them and false hides them.
            var items = form.Items;
            var item = items.Item("28");
            var itemMatrix = (item.Specific as Matrix);
            var columns = itemMatrix.Columns;

            try
            {
                List<string> columnsId = new List<string>() { "U_OcrCode", "U_OcrCode2", "U_OcrCode3", "U_OcrCode4", "U_OcrCode5", "U_ProjectCode" };

                foreach (var columnId in columnsId)
                {
                    // Fetching a column happens outside the inner try, so an unknown column ID
                    // throws out of the method after the outer finally runs.
                    var column = columns.Item(columnId);
                    try
                    {
                        // An error while setting Visible on one column is swallowed, and the loop
                        // moves on to the next column.
                        column.Visible = visible;
                    }
                    catch { }
                    finally
                    {
                        Memory.ReleaseComObject(column);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(columns);
                Memory.ReleaseComObject(itemMatrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        private void AddCostingFolder(Form form)
        {
            // Adds a "CostTab" folder right of folder "1320002069", with the same top, height and
            // width, and joins it to that folder's group.
            var items = form.Items;
            var itemCosting = items.Item("1320002069");
            var costTabItem = items.Add("CostTab", BoFormItemTypes.it_FOLDER);
            try
            {
                // If "1320002069" has Left 300 and Width 80, the new tab starts at Left 380 with
                // Width 80.
                costTabItem.Left = itemCosting.Left + itemCosting.Width;
                costTabItem.Top = itemCosting.Top;
                costTabItem.Height = itemCosting.Height;
                costTabItem.Width = itemCosting.Width;

                var costingFolder = (costTabItem.Specific as Folder);
                try
                {
                    // Grouping the new folder with "1320002069" makes the folders a tab set in
                    // which one is selected at a time.
                    costingFolder.GroupWith("1320002069");
                    costingFolder.Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CostingFolder");
                    costingFolder.AutoPaneSelection = true;
                    // Pane 10001 is the same pane level that OnItemPressedAfter sets when
                    // "CostTab" is pressed.
                    costingFolder.Pane = 10001;
                    // Selecting this tab does not switch the form into update mode.
                    costTabItem.AffectsFormMode = false;
                }
                finally
                {
                    Memory.ReleaseComObject(costingFolder);
                }
            }
            finally
            {
                Memory.ReleaseComObject(costTabItem);
                Memory.ReleaseComObject(itemCosting);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Overrides the OnValidateBefore method.
        /// </summary>
        /// <param name="FormUID">Form UID.</param>
        /// <param name="itemEvent">Incoming event information.</param>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // Only "iLeadTimE" is validated before its value is accepted.
                if (itemEvent.ItemUID == "iLeadTimE")
                {
                    var items = form.Items;
                    var item = items.Item("iLeadTimE");
                    var editTextObj = (item.Specific as EditText);
                    try
                    {
                        // If the internal lead time text fails the validator, an error is shown on
                        // the status bar. SetBubbleEvent(false) then rejects the validation.
                        if (!DateAndTimeConversionsToolClass.ValidateInternalLeadTime(editTextObj.Value.ToString()))
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short,
                                           BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions inside this check are registered and displayed, not rethrown;
                        // the outer catch sees only errors raised outside it.
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(item);
                        Memory.ReleaseComObject(editTextObj);
                        Memory.ReleaseComObject(items);
                    }
                }
                // The form is released after validation of any item, not only "iLeadTimE".
                Memory.ReleaseComObject(form);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets the parent form unique id to the form data source in the user data source.
        /// </summary>
        /// <param name="parentFormId">Parent form unique id.</param>
        /// <param name="form">Form to set data.</param>
        private void SetParentForm(string parentFormId, Form form)
        {
            // The target form must have a "ParentForm" user data source; the given UID is written
            // to it through ValueEx.
            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            var parentUserDataSource = userDataSources.Item("ParentForm");
            try
            {
                parentUserDataSource.ValueEx = parentFormId;
            }
            finally
            {
                Memory.ReleaseComObject(parentUserDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
            }
        }

        private List<string> GetPreferredVendors(string token, string itemCode)
        {
            // Collects the "VendorCode" of every "ITM2" row for the item, or returns an empty list
            // when there are none.
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "ITM2";
            queryManager.SetSimpleResultFields("VendorCode");
            queryManager.SetSimpleWhereFields("ItemCode");

            using (var recSet = queryManager.ExecuteSimpleParameters(String.Empty, itemCode))
            {
                var rows = recSet.RecordCount;
                if (rows == 0) return new List<string>();
                var result = new List<string>();
                // Exactly RecordCount rows are read, moving to the next row after each read.
                // Duplicates are kept in record-set order.
                for (int i = 0; i < rows; i++)
                {
                    result.Add(recSet.Fields.Item("VendorCode").Value);
                    recSet.MoveNext();
                }
                return result;
            }
        }

        private string GetPreferredVendorsCode(string token, string itemCode)
        {
            // Looks up the "Code" of the "@DORBEFEN_OPVR" record whose "U_ItemCode" matches, using
            // the given token for the query.
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OPVR";
            queryManager.SetSimpleResultFields("Code");
            queryManager.SetSimpleWhereFields("U_ItemCode");

            using (var recSet = queryManager.ExecuteSimpleParameters(token,
                itemCode))
            {
                // No match gives "", which OnClickBefore treats as "create a new record".
                if (recSet.RecordCount == 0)
                {
                    return "";
                }

                // When several records match, only the first row's code is returned.
                return recSet.Fields.Item("Code").Value;
            }
        }

        /// <summary>
        /// Creates ChooseFormList conditions for the BillOfMaterials by ItemCode.
        /// </summary>
        /// <param name="itemCode">Item code.</param>
        /// <returns>ChooseFormList conditions.</returns>
        private Conditions SetBomCflConditions(string itemCode)
        {
            // A null or empty code throws. In OnPickerClickedBefore this is caught and shown on
            // the status bar.
            if (string.IsNullOrEmpty(itemCode))
            {
                throw new Exception("Invalid item code value.");
            }

            // Builds one condition inside a single bracket pair, "U_ItemCode" equal to the item
            // code, so the list offers only bills of materials for that item.
            var oConds = new Conditions();

            var oCond = oConds.Add();
            oCond.BracketOpenNum = 1;
            oCond.Alias = "U_ItemCode";
            oCond.Operation = BoConditionOperation.co_EQUAL;
            oCond.CondVal = itemCode;
            oCond.BracketCloseNum = 1;
            return oConds;
        }

        private void RestoreDeleteMenuItemState(string FormUID)
        {
        }

        /// <summary>
        /// Gets warehouses for the give form.
        /// </summary>
        /// <param name="formUid">Form UID</param>
        /// <returns>List of warehouse codes.</returns>
        private List<string> GetWarehouses(string formUid)
        {
            // Returns the trimmed, non-blank "WhsCode" values of the form's "OITW" rows in row
            // order.
            var warehouses = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUid).DataSources.DBDataSources.Item("OITW");
            var list = new List<string>();

            for (int i = 0; i < warehouses.Size; i++)
            {
                var warehouse = warehouses.GetValue("WhsCode", i).TrimEnd();
                if (!string.IsNullOrEmpty(warehouse))
                {
                    list.Add(warehouse);
                }
            }

            return list;
        }

        /// <summary>
        /// Gets warehouse and cost code set for the given form.
        /// </summary>
        /// <param name="formUid">Form UID</param>
        /// <returns>List of warehouse codes with costs.</returns>
        private List<Tuple<string, double>> GetWarehousesWithCosts(string formUid)
        {
            // Pairs each non-blank warehouse code with its "AvgPrice". Rows with a blank code are
            // skipped after their cost is parsed.
            var warehouses = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUid).DataSources.DBDataSources.Item("OITW");
            var list = new List<Tuple<string, double>>();

            for (int i = 0; i < warehouses.Size; i++)
            {
                var warehouse = warehouses.GetValue("WhsCode", i).TrimEnd();
                double cost = 0;
                // This uses the invariant culture. A value that fails
                // to parse gives a cost of 0 instead of throwing.
                double.TryParse(warehouses.GetValue("AvgPrice", i), NumberStyles.Float, CultureInfo.InvariantCulture, out cost);
                if (!string.IsNullOrEmpty(warehouse))
                {
                    list.Add(new Tuple<string, double>(warehouse, cost));
                }
            }

            return list;
        }

        /// <summary>
        /// Gets valuation method for the given form.
        /// </summary>
        /// <param name="formUid">Form UID</param>
        /// <returns>Valuation method code.</returns>
        private string GetValuationMethod(string formUid)
        {
            // Reads "EvalSystem" from row 0 of "OITM", trimmed at the end; callers compare it with
            // "S".
            return CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUid)
                .DataSources.DBDataSources.Item("OITM").GetValue("EvalSystem", 0)
                .TrimEnd();
        }

        /// <summary>
        /// Gets cost for the given form.
        /// </summary>
        /// <param name="formUid">Form UID</param>
        /// <returns>Cost value.</returns>
        private double GetCost(string formUid)
        {
            return Convert.ToDouble(CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUid)
                .DataSources.DBDataSources.Item("OITM").GetValue("AvgPrice", 0)
                .TrimEnd(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets warehouse cost of the current matrix row for the given form.
        /// </summary>
        /// <param name="formUid">Form UID</param>
        /// <param name="itemEvent">Incoming event information.</param>
        /// <returns>Cost value.</returns>
        private double GetWarehouseCost(string formUid, PItemEvent itemEvent)
        {
            // Reads the current text of matrix "28", column "22", at the event's 1-based row and
            // converts it in the invariant culture. "12.5" gives 12.5, and empty text throws.
            return Convert.ToDouble((((CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUid).Items.Item("28")
                .Specific as Matrix).Columns.Item("22")).Cells.Item(itemEvent.Row).Specific as EditText).Value,
                CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Resize form handler.
        /// </summary>
        /// <param name="form">Given form handler.</param>
        private void Resize(Form form)
        {
            // Re-applies the first six positioning steps from OnFormLoadBefore in the same order.
            // The "iltscp" pair and the "shtrcts"/"preqts" pair are not repositioned here.
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "1320002076", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimE", "1320002074", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "94", "iLeadTimL", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "104", "iLeadTimE", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "MaxOQtLbl", "94", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "MaxOQtTbx", "104", true, true);

            // Places "inlvdts" under "206", passing false as the first flag where the other calls
            // pass true.
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "inlvdts", "206", false, true);

            // The whole pack-size block sits in a try with an empty catch, so a missing item
            // leaves the layout unchanged without an error.
            try
            {
                var items = form.Items;
                var itemWidthL = items.Item("1880000005");
                var itemWidthE = items.Item("1880000006");
                var itemPackSizeL = items.Item("PckSizeLbl");
                var itemPackSizeE = items.Item("PckSizeTbx");

                try
                {
                    // Each pack-size control is placed directly above its width control, with a
                    // one-unit gap and the same left, width and height. A width label at Top 200
                    // with Height 14 puts the pack-size label at Top 185.
                    itemPackSizeL.Top = itemWidthL.Top - itemWidthL.Height - 1;
                    itemPackSizeL.Left = itemWidthL.Left;
                    itemPackSizeL.Width = itemWidthL.Width;
                    itemPackSizeL.Height = itemWidthL.Height;

                    itemPackSizeE.Top = itemWidthE.Top - itemWidthE.Height - 1;
                    itemPackSizeE.Left = itemWidthE.Left;
                    itemPackSizeE.Width = itemWidthE.Width;
                    itemPackSizeE.Height = itemWidthE.Height;
                }
                finally
                {
                    Memory.ReleaseComObject(itemPackSizeE);
                    Memory.ReleaseComObject(itemPackSizeL);
                    Memory.ReleaseComObject(itemWidthE);
                    Memory.ReleaseComObject(itemWidthL);
                    Memory.ReleaseComObject(items);
                }
            }
            catch { }
        }
    }
}
