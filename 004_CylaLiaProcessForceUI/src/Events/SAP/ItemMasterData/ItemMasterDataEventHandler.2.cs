/*
 * Handles SAP Business One UI events for forms of type "150". When the form loads it rearranges
 * and extends it, and afterwards it records what the user edits so other code can act on it.
 * Validate and combo events copy values from the form's OITM and OITW data sources into per-form
 * status objects. These objects live in static dictionaries on ItemMasterDataForm, keyed by the
 * form's unique ID. Click and choose-from-list events open related master data forms, and a click
 * on item "29" first creates a preferred-vendors record for the item when none exists. Objects
 * fetched from the form are mostly released in finally blocks, so they are let go even when a step
 * throws.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers.Forms;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.SAPEvents;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.API.DynamicCosting.Restoration;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools.Database;
using CylaLia.ProcessForce.Tools.EmbededResources.EmbededResourceProvider;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting;
using CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemMasterData
{
    /// <summary>
    /// Handles item events for form type "150". HandleEvent repeats the check on FormTypeEx and
    /// returns true only for that type. The state the handlers share sits in the ItemMasterDataForm
    /// dictionaries, the per-form entries and the phantomValueChanged field.
    /// </summary>
    [EnableEvent("150")]
    internal class ItemMasterDataEventHandler : ApplicationItemEvent
    {
        // Cleared when the screen closes; no file of the class declared it.
        private bool phantomValueChanged;

        /// <summary>
        /// Needs no setup of its own. Per-form data is stored in the static dictionaries, not in
        /// this instance.
        /// </summary>
        public ItemMasterDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Handles a click on item "29" on the item form. It opens the preferred-vendors form for
        /// the current item, either on the record that already exists or on one it creates from the
        /// item's vendor list. The click is always cancelled afterwards.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only item "29" is handled. Clicks on other items return without touching
                // BubbleEvent.
                if (itemEvent.ItemUID == "29")
                {
                    Form form = itemEvent.CurrentForm;

                    try
                    {
                        // In find mode nothing is opened, but the outer finally still cancels the
                        // click.
                        if (form.Mode != BoFormMode.fm_FIND_MODE)
                        {
                            DataSource dataSource = form.DataSources;
                            DBDataSources dbDataSources = dataSource.DBDataSources;
                            DBDataSource masterData = dbDataSources.Item("OITM");

                            try
                            {
                                // The item code is read from row 0 of OITM. A blank code, such as
                                // on a new item not yet typed in, ends the handler with nothing
                                // opened.
                                string itemCode = masterData.GetValue("ItemCode", 0).Trim();

                                if (string.IsNullOrEmpty(itemCode))
                                {
                                    return;
                                }

                                // Returns the Code of the first preferred-vendors row for this
                                // item, or an empty string when there is none. The empty result
                                // selects the create branch below.
                                string code = GetPreferredVendorsCode("", itemCode);

                                if (string.IsNullOrEmpty(code))
                                {
                                    // Builds a new preferred-vendors document in memory for this
                                    // item. It is only stored when Add is called after the lines
                                    // are filled.
                                    var udoObject = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OPVR) as API.Documents.ItemDetails.PreferredVendors.IPreferredVendors;
                                    udoObject.U_ItemCode = itemCode;
                                    // Vendors listed for the item in ITM2, in the order the
                                    // recordset returns them. If the list is empty, the loop adds
                                    // no lines and only the header is added.
                                    List<string> vendorCodes = GetPreferredVendors("", itemCode);
                                    // The vendor set on the item itself. Only a line whose vendor
                                    // equals this code is flagged as default, so at most one kind
                                    // of vendor code gets Yes.
                                    string vendorCode = masterData.GetValue("CardCode", 0).Trim();

                                    DateTime companyDateTime = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate("");

                                    // The end date is 31 December of the company date's year. A
                                    // company date anywhere in year Y gives lines valid from that
                                    // date to 31 December of Y.
                                    DateTime generalDate = new DateTime(companyDateTime.Year, 12, 31);

                                    for (int i = 0; i < vendorCodes.Count; i++)
                                    {
                                        // Each pass positions on the last line of Rows before
                                        // writing the fields, then calls Rows.Add.
                                        udoObject.Rows.SetCurrentLine(udoObject.Rows.Count - 1);
                                        udoObject.Rows.U_ItemCode = itemCode;
                                        udoObject.Rows.U_VendorCode = vendorCodes[i];
                                        udoObject.Rows.U_IsDefault = vendorCodes[i] == vendorCode ? API.Enumerators.YesNoType.DORBEFEN_Yes : API.Enumerators.YesNoType.DORBEFEN_No;
                                        // New lines start with a percentage of 0. The start date
                                        // is the company date, not the system clock.
                                        udoObject.Rows.U_Percentage = 0;
                                        udoObject.Rows.U_StartDate = companyDateTime;
                                        udoObject.Rows.U_EndDate = generalDate;
                                        udoObject.Rows.Add();
                                    }

                                    // A nonzero result from Add means the record was not stored.
                                    // An error message is shown and no form opens, while the
                                    // finally blocks still release objects and cancel the click.
                                    if (udoObject.Add() != 0)
                                    {
                                        StatusBarTools.DisplayErrorMessage("DORBEFEN_PreferredVendors_EntryCouldNotBeAdded");
                                        return;
                                    }

                                    // Opens the preferred-vendors form on the code held by the new
                                    // document. SetParentForm then links it back to this item form
                                    // through its ParentForm data source.
                                    Form newForm = FormOpener.OpenMasterDataForm("PreferredVendors", udoObject.Code, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OPVR, false);
                                    SetParentForm(form.UniqueID, newForm);

                                    // A fresh document object reads the opened form's data and
                                    // writes it back into the same form. The same pair of calls is
                                    // used for an existing record below.
                                    var newManager = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OPVR) as API.Documents.ItemDetails.PreferredVendors.IPreferredVendors;

                                    newManager.LoadFromForm(newForm);
                                    newManager.LoadToForm(newForm);
                                    return;
                                }

                                // An existing record for the item is opened as it is. No vendor
                                // lines are added or changed.
                                Form existingForm = FormOpener.OpenMasterDataForm("PreferredVendors", code, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OPVR, false);
                                SetParentForm(form.UniqueID, existingForm);

                                var existingManager = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OPVR) as API.Documents.ItemDetails.PreferredVendors.IPreferredVendors;

                                existingManager.LoadFromForm(existingForm);
                                existingManager.LoadToForm(existingForm);
                            }
                            finally
                            {
                                // Data source objects are released innermost first, whether the
                                // branch returned early or threw.
                                Memory.ReleaseComObject(masterData);
                                Memory.ReleaseComObject(dbDataSources);
                                Memory.ReleaseComObject(dataSource);
                            }
                        }
                    }
                    finally
                    {
                        // Runs in every case for item "29", including find mode, a blank item
                        // code, a failed Add or an exception. The standard click processing for
                        // this item therefore never runs.
                        base.SetBubbleEvent(false);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrows the exception unchanged, keeping its stack trace. The same pattern ends
                // each event handler here.
                throw;
            }
        }

        /// <summary>
        /// Handles three pressed items after the press: switching to the costing pane, recording
        /// the by-warehouse flag, and linking two check boxes.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // "CostTab" exists only when AddCostingFolder ran during form load.
                if (itemEvent.ItemUID == "CostTab")
                {
                    Form form = itemEvent.CurrentForm;
                    Items items = form.Items;
                    Item costTabItem = items.Item("CostTab");
                    Folder costingFolder = costTabItem.Specific as SAPbouiCOM.Folder;

                    try
                    {
                        // Freezing during the pane change keeps the form from redrawing part way.
                        // Unfreezing is in the finally so the form is never left frozen.
                        form.Freeze(true);
                        // 10001 is the Pane value AddCostingFolder gives the costing folder, so
                        // this shows that folder's items.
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

                if (itemEvent.ItemUID == "83")
                {
                    // The inventory status for this form is created on first use. Any later
                    // handler that looks it up by FormUID will then find it.
                    if (!Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemInventoryDataStatus.ContainsKey(FormUID))
                    {
                        Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemInventoryDataStatus.Add(FormUID, new InventoryDataUpdateStatus());
                    }

                    // The ByWh field of OITM is read back after the press. Only the value "Y"
                    // counts as true.
                    Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemInventoryDataStatus[FormUID].IsManagedByWhs = GetBoolValue(GetStringValue(FormUID, "ByWh"));
                }

                // When "preqts" ends up checked, "shtrcts" is checked too. Unchecking "preqts"
                // leaves "shtrcts" as it is.
                if (itemEvent.ItemUID == "preqts")
                {
                    Form form = itemEvent.CurrentForm;
                    Items items = form.Items;
                    Item requirementItem = items.Item("preqts");
                    CheckBox requirementCheckBox = requirementItem.Specific as SAPbouiCOM.CheckBox;
                    Item shortageItem = items.Item("shtrcts");
                    CheckBox shortageCheckBox = shortageItem.Specific as SAPbouiCOM.CheckBox;

                    try
                    {
                        form.Freeze(true);

                        if (requirementCheckBox.Checked)
                        {
                            shortageCheckBox.Checked = true;
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(shortageCheckBox);
                        Memory.ReleaseComObject(shortageItem);
                        Memory.ReleaseComObject(requirementCheckBox);
                        Memory.ReleaseComObject(requirementItem);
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

        /// <summary>
        /// Looks up the bill-of-materials line table by item code. It returns true with the first
        /// matching Code, or false with an empty code when no row matches.
        /// </summary>
        private bool BillOfMaterialsContainsItemCode(string itemCodeValue, out string bomCode)
        {
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_BOM1";
            queryManager.SetSimpleResultFields("Code");
            queryManager.SetSimpleWhereFields("U_ItemCode");

            // The using block disposes the recordset on both return paths.
            using (CTRecordset recordSet = queryManager.ExecuteSimpleParameters(String.Empty, itemCodeValue))
            {
                if (recordSet.RecordCount == 0)
                {
                    bomCode = "";
                    return false;
                }
                else
                {
                    // Only the first row's Code is returned, even when several rows match the
                    // item.
                    bomCode = recordSet.Fields.Item("Code").Value;
                    return true;
                }
            }
        }

        /// <summary>
        /// Returns true when the item-details query finds at least one manufacturing order using
        /// the item.
        /// </summary>
        private bool ManufacturingOrderContainsItemCode(string itemCodeValue)
        {
            API.Queries.ItemDetails.ItemDetailsBaseQuerties detailsBaseQuerties = new API.Queries.ItemDetails.ItemDetailsBaseQuerties();
            CTRecordset recordSet = detailsBaseQuerties.GetListOfManufacturingOrderWhereItemIsUsed(String.Empty, itemCodeValue);

            if (recordSet.RecordCount > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Before the bill-of-materials picker opens, limits its choose-from-list to rows whose
        /// U_ItemCode equals the item code for this form.
        /// </summary>
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "bomTbx")
                {
                    try
                    {
                        // The item code comes from ItemMasterDataForm.ItemCodes, looked up by
                        // ItemMasterDataContextMenuInitializer.FormUid. A missing key or an empty
                        // code throws, and the catch below turns that into a status bar error.
                        itemEvent.CurrentForm.ChooseFromLists.Item("CFL_BillOfMaterials").SetConditions(
                  SetBomCflConditions(Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid]));
                    }
                    catch (Exception ex)
                    {
                        // The picker still opens after this error. The event is not cancelled
                        // here.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemMasterData_BillOfMaterialsCouldNotBeDisplayedException", ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a changed field is validated, copies its new value into the per-form cost,
        /// inventory or planning status. Each status is created the first time it is needed.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Validation without a change records nothing, so re-leaving an untouched field
                // leaves the status as it is.
                if (itemEvent.ItemChanged)
                {
                    switch (itemEvent.ItemUID)
                    {
                        // A change on item "64" reads AvgPrice from OITM and rebuilds the cost
                        // status from scratch, giving every warehouse that price.
                        case "64":
                            {
                                double cost = GetCost(FormUID);
                                List<string> warehouses = GetWarehouses(FormUID);

                                if (Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCostStatus.ContainsKey(FormUID))
                                {
                                    // The existing status is replaced rather than merged, so
                                    // earlier per-warehouse cost edits for this form are dropped.
                                    Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCostStatus[FormUID] = new ItemCostUpdateStatus();
                                }
                                else
                                {
                                    Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCostStatus.Add(FormUID, new ItemCostUpdateStatus());
                                }
                                foreach (string warehouse in warehouses)
                                {
                                    // Each non-blank warehouse gets one entry marked changed. For
                                    // warehouses A and B with AvgPrice 12.5, the entries are (A,
                                    // 12.5, true) and (B, 12.5, true).
                                    Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCostStatus[FormUID].WarehouseCostStatus.Add(new ItemWarehouseCostStatus(warehouse, cost, true));
                                }
                                break;
                            }
                        // Item "248" rebuilds the cost status the same way as "64", but only while
                        // the valuation method is "S".
                        case "248":
                            {
                                if (GetValuationMethod(FormUID) == "S")
                                {
                                    double cost = GetCost(FormUID);
                                    List<string> warehouses = GetWarehouses(FormUID);

                                    if (Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCostStatus.ContainsKey(FormUID))
                                    {
                                        Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCostStatus[FormUID] = new ItemCostUpdateStatus();
                                    }
                                    else
                                    {
                                        Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCostStatus.Add(FormUID, new ItemCostUpdateStatus());
                                    }
                                    foreach (string warehouse in warehouses)
                                    {
                                        Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCostStatus[FormUID].WarehouseCostStatus.Add(new ItemWarehouseCostStatus(warehouse, cost, true));
                                    }
                                }
                                else
                                {
                                    if (Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCostStatus.ContainsKey(FormUID))
                                    {
                                        // With any other valuation method, the whole cost status
                                        // for the form is discarded.
                                        Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCostStatus.Remove(FormUID);
                                    }
                                }
                                break;
                            }
                        case "28":
                            {
                                // OITW holds one row per warehouse line of matrix "28".
                                var ItemInventoryDataTable = itemEvent.CurrentForm.DataSources.DBDataSources.Item("OITW");

                                // Matrix rows in the event are 1-based and data source offsets are
                                // 0-based, hence Row - 1. Row 3 reads offset 2 and needs Size of
                                // at least 3.
                                if (itemEvent.ColUID == "22" &&
                                    GetValuationMethod(FormUID) == "S" &&
                                    itemEvent.Row - 1 < ItemInventoryDataTable.Size)
                                {
                                    // A line with no warehouse code records no cost.
                                    string warehouse = ItemInventoryDataTable.GetValue("WhsCode", itemEvent.Row - 1).TrimEnd();

                                    if (!string.IsNullOrEmpty(warehouse))
                                    {
                                        // The cost is read from the displayed text of column "22"
                                        // in the edited row, not from the data source.
                                        double newCost = GetWarehouseCost(FormUID, itemEvent);

                                        // With no cost status yet, a new one is created holding
                                        // only this warehouse.
                                        if (Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCostStatus.ContainsKey(FormUID) == false)
                                        {
                                            Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCostStatus.Add(FormUID, new ItemCostUpdateStatus());
                                            Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCostStatus[FormUID].WarehouseCostStatus
                                                    .Add(new ItemWarehouseCostStatus(warehouse, newCost, true));
                                        }
                                        else
                                        {
                                            // Otherwise the first entry for this warehouse is
                                            // updated and marked changed, or a new entry is added
                                            // when there is none.
                                            var existingStatus = Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCostStatus[FormUID].WarehouseCostStatus
                             .Where(x => x.Warehouse == warehouse)
                             .FirstOrDefault();

                                            if (existingStatus != null)
                                            {
                                                existingStatus.IsChanged = true;
                                                existingStatus.Cost = newCost;
                                            }
                                            else
                                            {
                                                Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemCostStatus[FormUID].WarehouseCostStatus
                                                        .Add(new ItemWarehouseCostStatus(warehouse, newCost, true));
                                            }
                                        }
                                    }
                                }

                                // From here on every change in matrix "28" is handled, whatever
                                // the column or valuation method.
                                if (!Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemInventoryDataStatus.ContainsKey(FormUID))
                                {
                                    Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemInventoryDataStatus.Add(FormUID, new InventoryDataUpdateStatus());
                                }

                                var itemInventoryDataUpdateStatus = Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemInventoryDataStatus[FormUID];

                                // A row past the end of OITW ends this case before anything is
                                // parsed.
                                if (itemEvent.Row - 1 >= ItemInventoryDataTable.Size)
                                {
                                    break;
                                }
                                string whs = ItemInventoryDataTable.GetValue("WhsCode", itemEvent.Row - 1).TrimEnd();
                                // MinStock, MaxStock and MinOrder are parsed with the invariant
                                // culture. An empty or non-numeric value throws a FormatException,
                                // which the outer catch rethrows.
                                string minStock = ItemInventoryDataTable.GetValue("MinStock", itemEvent.Row - 1).TrimEnd();
                                string maxStock = ItemInventoryDataTable.GetValue("MaxStock", itemEvent.Row - 1).TrimEnd();
                                string orderMin = ItemInventoryDataTable.GetValue("MinOrder", itemEvent.Row - 1).TrimEnd();

                                MinMaxReqElem minMaxReqElem = null;
                                // Keyed by warehouse code. An edited row overwrites the three
                                // quantities of that warehouse's existing entry instead of adding
                                // a second one.
                                if (itemInventoryDataUpdateStatus.WhsElems.TryGetValue(whs, out minMaxReqElem))
                                {
                                    // MinOrder is stored as ReqQty.
                                    minMaxReqElem.MinQty = Double.Parse(minStock, CultureInfo.InvariantCulture);
                                    minMaxReqElem.MaxQty = Double.Parse(maxStock, CultureInfo.InvariantCulture);
                                    minMaxReqElem.ReqQty = Double.Parse(orderMin, CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    minMaxReqElem = new MinMaxReqElem();
                                    minMaxReqElem.MinQty = Double.Parse(minStock, CultureInfo.InvariantCulture);
                                    minMaxReqElem.MaxQty = Double.Parse(maxStock, CultureInfo.InvariantCulture);
                                    minMaxReqElem.ReqQty = Double.Parse(orderMin, CultureInfo.InvariantCulture);
                                    itemInventoryDataUpdateStatus.WhsElems.Add(whs, minMaxReqElem);
                                }

                                break;
                            }
                        // Planning fields share one planning status per form. The inner switch
                        // decides which property receives the value.
                        case "104":
                        case "97":
                        case "123":
                        case "MaxOQtTbx":
                        case "1320002074":
                        case "iLeadTimE":
                            {
                                if (!Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemPlaningDataStatus.ContainsKey(FormUID))
                                {
                                    Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemPlaningDataStatus.Add(FormUID, new ItemPlaningDataUpdateStatus());
                                }

                                var itemPlanningDataUpdateStatus = Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemPlaningDataStatus[FormUID];

                                switch (itemEvent.ItemUID)
                                {
                                    //order multiple
                                    case "97":
                                        {
                                            // Each branch reads its own OITM field from row 0 with
                                            // the matching helper. It stores an int, double or
                                            // string depending on the field.
                                            itemPlanningDataUpdateStatus.OrderMultiple = GetDoubleValue(FormUID,
                                                            "OrdrMulti");

                                            break;
                                        }
                                    case "123":
                                        {
                                            itemPlanningDataUpdateStatus.LeadTime = GetIntValue(FormUID,
                                                            "LeadTime");
                                            break;
                                        }
                                    case "1320002074":
                                        {
                                            itemPlanningDataUpdateStatus.ToleranceDays = GetIntValue(FormUID,
                                                            "ToleranDay");
                                            break;
                                        }
                                    case "iLeadTimE":
                                        {
                                            // The internal lead time is stored as text exactly as
                                            // it stands in U_ILeadTime. OnValidateBefore has
                                            // already checked its format.
                                            itemPlanningDataUpdateStatus.InternalLeadTime = GetStringValue(FormUID,
                                                            "U_ILeadTime");
                                            break;
                                        }
                                    case "104":
                                        {
                                            itemPlanningDataUpdateStatus.MinimumOrderQuantity = GetDoubleValue(FormUID,
                                                            "MinOrdrQty");
                                            break;
                                        }
                                    case "MaxOQtTbx":
                                        {
                                            itemPlanningDataUpdateStatus.MaximumOrderQuantity = GetDoubleValue(FormUID,
                                                        "U_MaxOrdrQty");
                                            break;
                                        }
                                }

                                break;
                            }
                        // Header-level inventory levels go into the same InventoryDataUpdateStatus
                        // as the per-warehouse rows from matrix "28".
                        case "213":
                        case "90":
                        case "88":
                            {
                                if (!Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemInventoryDataStatus.ContainsKey(FormUID))
                                {
                                    Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemInventoryDataStatus.Add(FormUID, new InventoryDataUpdateStatus());
                                }

                                var itemInventoryDataUpdateStatus = Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemInventoryDataStatus[FormUID];

                                switch (itemEvent.ItemUID)
                                {
                                    case "90":
                                        {
                                            itemInventoryDataUpdateStatus.MinQty = GetDoubleValue(FormUID,
                                                    "MinLevel");
                                            break;
                                        }
                                    case "213":
                                        {
                                            itemInventoryDataUpdateStatus.MaxQty = GetDoubleValue(FormUID,
                                                        "MaxLevel");
                                            break;
                                        }
                                    case "88":
                                        {
                                            // ReorderQty is stored as ReqQty, the same property
                                            // name that MinOrder fills on warehouse entries.
                                            itemInventoryDataUpdateStatus.ReqQty = GetDoubleValue(FormUID,
                                                        "ReorderQty");
                                            break;
                                        }
                                }

                                break;
                            }

                        default:
                            {
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Records combo box choices into the planning status after selection. Unlike
        /// OnValidateAfter, there is no check that the value changed.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "73":
                    case "49":
                    case "36":
                    case "iltscpcbx":
                        {
                            if (!Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemPlaningDataStatus.ContainsKey(FormUID))
                            {
                                Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemPlaningDataStatus.Add(FormUID, new ItemPlaningDataUpdateStatus());
                            }

                            // Shared with OnValidateAfter, so a form's planning status gathers
                            // both text-field and combo values.
                            var itemPlanningDataUpdateStatus = Forms.SAP.ItemMasterData.ItemMasterDataForm.ItemPlaningDataStatus[FormUID];

                            switch (itemEvent.ItemUID)
                            {
                                case "73":
                                    {
                                        itemPlanningDataUpdateStatus.PlaningMethod = GetStringValue(FormUID,
                                                "PlaningSys");

                                        break;
                                    }
                                case "49":
                                    {
                                        itemPlanningDataUpdateStatus.ProcurementMethod = GetStringValue(FormUID,
                                                "PrcrmntMtd");
                                        break;
                                    }
                                case "36":
                                    {
                                        // OrdrIntrvl is converted to int. A non-numeric or empty
                                        // value throws FormatException.
                                        itemPlanningDataUpdateStatus.OrderInterval = GetIntValue(FormUID,
                                                        "OrdrIntrvl");
                                        break;
                                    }
                                case "iltscpcbx":
                                    {
                                        itemPlanningDataUpdateStatus.InternalLeadTimeScope = GetStringValue(FormUID,
                                                                "U_ILeadTimeScope");

                                        break;
                                    }
                            }

                            break;
                        }


                    default:
                        {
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
        /// Finds the form by its unique ID through the application's Forms collection. It returns
        /// row 0 of the named OITM field with trailing spaces trimmed.
        /// </summary>
        private string GetStringValue(string formUid, string fieldName)
        {
            DBDataSource dataSource = ConnectionHolder.Application.Forms.Item(formUid)
                                     .DataSources.DBDataSources.Item("OITM");

            return dataSource.GetValue(fieldName, 0).TrimEnd();
        }

        /// <summary>
        /// Only "Y" is true. "N", an empty string or any other text gives false.
        /// </summary>
        private bool GetBoolValue(string value)
        {
            return value == "Y";
        }

        /// <summary>
        /// Converts row 0 of the OITM field with the invariant culture, so "7" gives 7. An empty
        /// string throws FormatException.
        /// </summary>
        private int GetIntValue(string formUid, string fieldName)
        {
            DBDataSource dataSource = ConnectionHolder.Application.Forms.Item(formUid)
                           .DataSources.DBDataSources.Item("OITM");

            return Convert.ToInt32(dataSource.GetValue(fieldName, 0).TrimEnd(), CultureInfo.InvariantCulture);
        }


        /// <summary>
        /// Converts with the invariant culture, so "2.5" gives 2.5 whatever the user's locale. An
        /// empty string throws FormatException.
        /// </summary>
        private double GetDoubleValue(string formUid, string fieldName)
        {
            DBDataSource dataSource = ConnectionHolder.Application.Forms.Item(formUid)
                           .DataSources.DBDataSources.Item("OITM");

            return Convert.ToDouble(dataSource.GetValue(fieldName, 0).TrimEnd(), CultureInfo.InvariantCulture);
        }


        /// <summary>
        /// After load, makes the internal lead time scope combo show descriptions only.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                var items = form.Items;
                var item = items.Item("iltscpcbx");

                var combobox = item.Specific as SAPbouiCOM.ComboBox;

                try
                {
                    // Any failure, for example a missing "iltscpcbx" item, is ignored so the load
                    // continues. The objects are still released in the finally.
                    combobox.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                catch
                {
                }
                finally
                {
                    Memory.ReleaseComObject(new object[] { combobox, item, items, form });
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs the same restore step as OnFormCloseAfter whenever the form loses focus.
        /// </summary>
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                RestoreDeleteMenuItemState(FormUID);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                RestoreDeleteMenuItemState(FormUID);

                // Drops this form's item code from the static ItemCodes map so the entry does not
                // outlive the form.
                if (ItemMasterDataForm.ItemCodes.ContainsKey(FormUID))
                {
                    ItemMasterDataForm.ItemCodes.Remove(FormUID);
                }

                // The field is an instance field, so the reset applies to this handler object as a
                // whole, not to a single form.
                phantomValueChanged = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Repositions the custom planning and pack size items after every resize. Failures are
        /// ignored so resizing never stops.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    Resize(form);
                }
                catch
                {
                }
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
        /// Dispatches on the choose-from-list ID once a selection is made. It opens a bill of
        /// materials or an item costing record, or copies a distribution rule or project code into
        /// the form.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cflEvent = itemEvent.CFL_Event;
                var selectedObjects = cflEvent.SelectedObjects;

                try
                {
                    // Cancelling a list gives no selected objects, so nothing is done. The finally
                    // still releases the event objects.
                    if (selectedObjects != null)
                    {
                        if (cflEvent.ChooseFromListUID == "CFL_BillOfMaterials")
                        {
                            try
                            {
                                // Only the first selected row is used. If opening the form fails,
                                // the failure is ignored and nothing is shown.
                                string bomCode = selectedObjects.GetValue("Code", 0).ToString();
                                API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, ObjectTypes.DORBEFEN_OBOM, false);
                            }
                            catch { }
                            return;
                        }
                        if (cflEvent.ChooseFromListUID == "DORBEFEN_HiddenItemCosting")
                        {
                            // The hidden item costing list opens the costing record chosen through
                            // it, in its own master data form.
                            Form form = itemEvent.CurrentForm;
                            try
                            {
                                string itemCostingCode = selectedObjects.GetValue("Code", 0).ToString();

                                // An empty code returns at once. The finally below still clears
                                // the hidden data source.
                                if (string.IsNullOrEmpty(itemCostingCode))
                                {
                                    return;
                                }

                                // The last argument is true here, while every other call in this
                                // handler passes false.
                                Form itemCostingForm = API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_CITC", itemCostingCode, ObjectTypes.DORBEFEN_OITC, true);

                                var itemCostingManager = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OITC) as IItemCosting;
                                itemCostingManager.LoadFromForm(itemCostingForm);

                                // Only records with cost category "000" get a total cost holder
                                // set up for the opened form, keyed by that form's unique ID.
                                if (itemCostingManager.U_CostCategoryCode == "000")
                                {
                                    ItemCostingTools.InitializeTotalCostHolder(itemCostingForm.UniqueID, itemCostingManager);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Errors are registered and shown on the status bar instead of
                                // being rethrown.
                                ExceptionHandler.RegisterError(ex.Message, true, ex);
                                StatusBarTools.DisplayErrorMessage(ex.Message);
                            }
                            finally
                            {
                                // HdnItmCst is reset to empty on every path: success, empty code
                                // or error.
                                form.DataSources.UserDataSources.Item("HdnItmCst").ValueEx = "";
                            }
                            return;
                        }
                        // The next six lists write the chosen code into a column of matrix "28" on
                        // the event's row. The column is one of the distribution rule columns or
                        // the project code column.
                        if (cflEvent.ChooseFromListUID == "CFL_OcrCode")
                        {
                            SetChooseFromListData(selectedObjects, itemEvent, "U_OcrCode", "OcrCode");
                            return;
                        }
                        if (cflEvent.ChooseFromListUID == "CFL_OcrCode2")
                        {
                            SetChooseFromListData(selectedObjects, itemEvent, "U_OcrCode2", "OcrCode");
                            return;
                        }
                        if (cflEvent.ChooseFromListUID == "CFL_OcrCode3")
                        {
                            SetChooseFromListData(selectedObjects, itemEvent, "U_OcrCode3", "OcrCode");
                            return;
                        }
                        if (cflEvent.ChooseFromListUID == "CFL_OcrCode4")
                        {
                            SetChooseFromListData(selectedObjects, itemEvent, "U_OcrCode4", "OcrCode");
                            return;
                        }
                        if (cflEvent.ChooseFromListUID == "CFL_OcrCode5")
                        {
                            SetChooseFromListData(selectedObjects, itemEvent, "U_OcrCode5", "OcrCode");
                            return;
                        }
                        if (cflEvent.ChooseFromListUID == "CFL_ProjectCode")
                        {
                            SetChooseFromListData(selectedObjects, itemEvent, "U_ProjectCode", "PrjCode");
                            return;
                        }
                        // The header lists write into form-level text boxes instead of a matrix
                        // cell, using the same early-exit rules.
                        if (cflEvent.ChooseFromListUID == "CFL_HeaderOcrCode")
                        {
                            SetHeaderChooseFromListData(selectedObjects, itemEvent, "Dist1Tbx", "OcrCode");
                            return;
                        }
                        if (cflEvent.ChooseFromListUID == "CFL_HeaderOcrCode2")
                        {
                            SetHeaderChooseFromListData(selectedObjects, itemEvent, "Dist2Tbx", "OcrCode");
                            return;
                        }
                        if (cflEvent.ChooseFromListUID == "CFL_HeaderOcrCode3")
                        {
                            SetHeaderChooseFromListData(selectedObjects, itemEvent, "Dist3Tbx", "OcrCode");
                            return;
                        }
                        if (cflEvent.ChooseFromListUID == "CFL_HeaderOcrCode4")
                        {
                            SetHeaderChooseFromListData(selectedObjects, itemEvent, "Dist4Tbx", "OcrCode");
                            return;
                        }
                        if (cflEvent.ChooseFromListUID == "CFL_HeaderOcrCode5")
                        {
                            SetHeaderChooseFromListData(selectedObjects, itemEvent, "Dist5Tbx", "OcrCode");
                            return;
                        }
                        if (cflEvent.ChooseFromListUID == "CFL_HeaderProjectCode")
                        {
                            SetHeaderChooseFromListData(selectedObjects, itemEvent, "ProjectTbx", "PrjCode");
                            return;
                        }
                    }
                }
                finally
                {
                    // Released after every return above, since all of them run inside this try.
                    Memory.ReleaseComObject(selectedObjects);
                    Memory.ReleaseComObject(cflEvent);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the chosen value into column fieldId of matrix "28" at the event's row. It does
        /// nothing when there is no table, no row or an empty value.
        /// </summary>
        private void SetChooseFromListData(SAPbouiCOM.DataTable dataTable, PItemEvent itemEvent, string fieldId, string cflField)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                if (dataTable == null)
                {
                    return;
                }

                // The Rows collection is only needed for the count, so it is released before the
                // value is read.
                SAPbouiCOM.DataRows dataRows = dataTable.Rows;
                try
                {
                    if (dataRows.Count <= 0)
                    {
                        return;
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(dataRows);
                }

                // Only row 0 is used, and only the column named by cflField, such as "OcrCode" or
                // "PrjCode".
                var value = dataTable.GetValue(cflField, 0).ToString();

                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                SAPbouiCOM.Items items = form.Items;
                SAPbouiCOM.Item item = items.Item("28");
                SAPbouiCOM.Matrix itemMatrix = item.Specific as SAPbouiCOM.Matrix;
                SAPbouiCOM.Columns itemColumns = itemMatrix.Columns;
                SAPbouiCOM.Column itemColumn = itemColumns.Item(fieldId);
                SAPbouiCOM.Cells cells = itemColumn.Cells;
                // Matrix cells are addressed with the 1-based row from the event, with no offset.
                SAPbouiCOM.Cell cell = cells.Item(itemEvent.Row);
                try
                {
                    SAPbouiCOM.EditText editText = cell.Specific as SAPbouiCOM.EditText;
                    try
                    {
                        // A failure while setting the value is ignored. The return still runs the
                        // finally blocks, which release the edit text, the matrix chain and
                        // finally the form.
                        editText.Value = value;
                        return;
                    }
                    catch
                    {

                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(editText);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(cell);
                    Memory.ReleaseComObject(cells);
                    Memory.ReleaseComObject(itemColumn);
                    Memory.ReleaseComObject(itemColumns);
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
        /// Same steps as SetChooseFromListData, but the value goes into the form item editTextId
        /// instead of a matrix cell.
        /// </summary>
        private void SetHeaderChooseFromListData(SAPbouiCOM.DataTable dataTable, PItemEvent itemEvent, string editTextId, string cflField)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                if (dataTable == null) { return; }

                SAPbouiCOM.DataRows dataRows = dataTable.Rows;
                try
                {
                    if (dataRows.Count <= 0) { return; }
                }
                finally
                {
                    Memory.ReleaseComObject(dataRows);
                }

                var value = dataTable.GetValue(cflField, 0).ToString();

                if (string.IsNullOrEmpty(value)) { return; }

                SAPbouiCOM.Items items = form.Items;
                SAPbouiCOM.Item item = items.Item(editTextId);
                SAPbouiCOM.EditText editText = item.Specific as SAPbouiCOM.EditText;
                try
                {
                    // Setting the value may fail, for example on a read-only field, and the
                    // failure is ignored. The finally blocks release the item chain and the form
                    // either way.
                    editText.Value = value;
                    return;
                }
                catch
                {

                }
                finally
                {
                    Memory.ReleaseComObject(editText);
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
        /// Returns true only for FormTypeEx "150", matching the form type given to EnableEvent.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "150" ? true : false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Before the form shows, adds or adjusts costing controls, applies the XML form update,
        /// lays out the costing controls and moves the planning and requirement items into place.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // When costs are managed by warehouses, no costing folder is added and the
                    // distribution rule columns of matrix "28" are made visible. Otherwise the
                    // folder is added and the columns are hidden.
                    if (!CylaLia.ProcessForce.API.DynamicCosting.Restoration.ItemCostingRestorationManager.IsItemCostManagedByWarehouses)
                    {
                        AddCostingFolder(form);
                        // The flag is assigned straight to Visible. So false hides the columns and
                        // true, in the else branch, shows them.
                        HideDimensionColumns(form, false);
                    }
                    else
                    {
                        HideDimensionColumns(form, true);
                    }

                    // The XML update runs before SetCostingControls and the positioning calls, so
                    // any items it adds exist when those methods look them up by ID.
                    FormUpdater.UpdateFormEx(form, itemEvent.FormTypeEx, "UI/Forms/SAP/ItemMasterData/DORBEFEN_ItemMasterDataForm.xml", "ItmMstData");

                    SetCostingControls(form);
                    // Each call places an item relative to one placed by an earlier call, so this
                    // order is required. The chain runs iLeadTimL, 94, MaxOQtLbl, iltscplbl on one
                    // side and iLeadTimE, 104, MaxOQtTbx, iltscpcbx on the other.
                    ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "1320002076", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimE", "1320002074", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(form, "94", "iLeadTimL", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(form, "104", "iLeadTimE", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(form, "MaxOQtLbl", "94", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(form, "MaxOQtTbx", "104", true, true);

                    ItemPositioning.PositionFirstItemUnderTheSecond(form, "iltscplbl", "MaxOQtLbl", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(form, "iltscpcbx", "MaxOQtTbx", true, true);
                    // "shtrcts" goes above "1470002294" first, then "preqts" above the moved
                    // "shtrcts", stacking the two check boxes.
                    ItemPositioning.PositionFirstItemAboveTheSecond(form, "shtrcts", "1470002294", true, true);
                    ItemPositioning.PositionFirstItemAboveTheSecond(form, "preqts", "shtrcts", true, true);
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Lays out six costing rows. The labels copy the geometry of item "76", 20 pixels
        /// narrower. The "Lnk" items form a 13x14 column 17 pixels left of item "80". The "Tbx"
        /// items take item "80"'s geometry. Each column steps down by the row height plus one.
        /// </summary>
        private void SetCostingControls(Form form)
        {
            var items = form.Items;
            var priceItem = items.Item("76");
            var costingNotItem = items.Item("80");

            int dimensionX = priceItem.Left;
            int dimensionY = priceItem.Top;
            int dimensionWidth = priceItem.Width - 20;
            int dimensionHeight = priceItem.Height;

            int notificationX = costingNotItem.Left;
            int notificationY = costingNotItem.Top;
            int notificationWidth = costingNotItem.Width;
            int notificationHeigth = costingNotItem.Height;

            // The small column starts 17 pixels left of item "80" and one pixel above item "76".
            // With item "80" at Left 300 and item "76" at Top 200, it starts at (283, 199).
            int dimensionCheckBoxX = notificationX - 17;
            int dimensionCheckBoxY = dimensionY - 1;
            const int dimensionCheckBoxWidth = 13;
            const int dimensionCheckBoxHeight = 14;

            // With a row height of 14 the step is 15, so six labels starting at Top 200 sit at
            // 200, 215, 230, 245, 260 and 275.
            int positionStep = dimensionHeight + 1;

            List<string> dimensionItemsIds = new List<string>(1)
            {
                "Dist1Lbl",
                "Dist2Lbl",
                "Dist3Lbl",
                "Dist4Lbl",
                "Dist5Lbl",
                "ProjectLbl"
            };

            List<string> dimensionNotificationsIds = new List<string>(1)
            {
                "Dist1Lnk",
                "Dist2Lnk",
                "Dist3Lnk",
                "Dist4Lnk",
                "Dist5Lnk",
                "ProjectLnk"
            };

            List<string> dimensionCheckBoxesIds = new List<string>(1)
            {
                "Dist1Tbx",
                "Dist2Tbx",
                "Dist3Tbx",
                "Dist4Tbx",
                "Dist5Tbx",
                "ProjectTbx"
            };

            try
            {
                int currentY = dimensionY;

                foreach (var id in dimensionItemsIds)
                {
                    var item = items.Item(id);

                    try
                    {
                        item.Left = dimensionX;
                        item.Top = currentY;
                        item.Width = dimensionWidth;
                        item.Height = dimensionHeight;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(item);
                    }

                    // Each item is released in its own finally before the next ID is looked up. A
                    // missing ID throws, and items.Item is still released by the outer finally.
                    currentY += positionStep;
                }

                // The "Lnk" column restarts one pixel above the label column and keeps the same
                // step, so each link lines up with its label.
                currentY = dimensionCheckBoxY;

                foreach (var id in dimensionNotificationsIds)
                {
                    var item = items.Item(id);

                    try
                    {
                        item.Left = dimensionCheckBoxX;
                        item.Top = currentY;
                        item.Width = dimensionCheckBoxWidth;
                        item.Height = dimensionCheckBoxHeight;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(item);
                    }

                    currentY += positionStep;
                }


                // The text boxes restart at item "80"'s own Top, not at the label column's Top.
                currentY = notificationY;

                foreach (var id in dimensionCheckBoxesIds)
                {
                    var item = items.Item(id);

                    try
                    {
                        item.Left = notificationX;
                        item.Top = currentY;
                        item.Width = notificationWidth;
                        item.Height = notificationHeigth;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(item);
                    }

                    currentY += positionStep;
                }
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Sets Visible on the six distribution and project columns of matrix "28" to the value
        /// passed. Despite the method's name, true shows them.
        /// </summary>
        private void HideDimensionColumns(Form form, bool visible)
        {
            SAPbouiCOM.Items items = form.Items;
            Item itemMatrixItem = items.Item("28");
            Matrix itemMatrix = itemMatrixItem.Specific as Matrix;
            Columns itemMatrixColumns = itemMatrix.Columns;

            List<string> columnsIds = new List<string>(1)
            {
                "U_OcrCode",
                "U_OcrCode2",
                "U_OcrCode3",
                "U_OcrCode4",
                "U_OcrCode5",
                "U_ProjectCode"
            };

            try
            {
                foreach (var id in columnsIds)
                {
                    var column = itemMatrixColumns.Item(id);

                    try
                    {
                        // A column that cannot be changed, or is missing, is skipped. Its object
                        // is still released and the loop goes on.
                        column.Visible = visible;
                    }
                    catch
                    {

                    }
                    finally
                    {
                        Memory.ReleaseComObject(column);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(itemMatrixColumns);
                Memory.ReleaseComObject(itemMatrix);
                Memory.ReleaseComObject(itemMatrixItem);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Adds the "CostTab" folder next to folder "1320002069", the same size and in the same
        /// group, opening pane 10001. OnItemPressedAfter switches to that pane when it is pressed.
        /// </summary>
        private void AddCostingFolder(Form form)
        {
            Items items = form.Items;
            Item cashValueItem = items.Item("1320002069");
            // Adding an item whose ID already exists on the form would throw. This method is only
            // called once per load, from OnFormLoadBefore.
            Item costTabItem = items.Add("CostTab", BoFormItemTypes.it_FOLDER);

            try
            {
                // Placed directly to the right of the reference folder. For example, Left 400 and
                // Width 80 put the new tab at Left 480 with Width 80.
                costTabItem.Left = cashValueItem.Left + cashValueItem.Width;
                costTabItem.Top = cashValueItem.Top;
                costTabItem.Height = cashValueItem.Height;
                costTabItem.Width = cashValueItem.Width;
                Folder costingFolder = costTabItem.Specific as SAPbouiCOM.Folder;

                try
                {
                    // Grouping with the reference folder ties the new tab to that existing tab
                    // group.
                    costingFolder.GroupWith("1320002069");
                    // The caption comes from the translation table, so it follows the user's
                    // language.
                    costingFolder.Caption = Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CostingFolder");
                    costingFolder.AutoPaneSelection = true;
                    costingFolder.Pane = 10001;
                    // With AffectsFormMode false, selecting the tab does not switch the form into
                    // update mode.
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
                Memory.ReleaseComObject(cashValueItem);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Before an entry in "iLeadTimE" is accepted, checks its text format and rejects the entry
        /// when the check fails.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "iLeadTimE")
                {
                    var itemInternalLeadTime = form.Items.Item("iLeadTimE");
                    var editInternalLeadTime = itemInternalLeadTime.Specific as EditText;

                    try
                    {
                        // The text is passed as typed to ValidateInternalLeadTime. Other items are
                        // not checked here.
                        if (!DateAndTimeConversionsToolClass.ValidateInternalLeadTime(editInternalLeadTime.Value.ToString()))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(
                                Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"),
                                BoMessageTime.bmt_Short,
                                BoStatusBarMessageType.smt_Error);
                            // Setting BubbleEvent to false stops the validation, so the invalid
                            // text is not accepted. OnValidateAfter's "iLeadTimE" case therefore
                            // does not record it.
                            SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception from the check is registered and shown, not rethrown.
                        // BubbleEvent is left unchanged in that case.
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(new object[] { itemInternalLeadTime, editInternalLeadTime });
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Stores the calling form's unique ID in the opened form's "ParentForm" user data source.
        /// The opened form must define that data source, or Item throws.
        /// </summary>
        private void SetParentForm(string parentFormId, Form form)
        {
            DataSource dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource parentFormUserDataSource = userDataSources.Item("ParentForm");

            try
            {
                parentFormUserDataSource.ValueEx = parentFormId;
            }
            finally
            {
                Memory.ReleaseComObject(parentFormUserDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
            }
        }

        /// <summary>
        /// Returns every VendorCode row from ITM2 for the item, in recordset order and including
        /// duplicates. An item with no rows gives an empty list, never null.
        /// </summary>
        private List<string> GetPreferredVendors(string token, string itemCode)
        {
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "ITM2";
            queryManager.SetSimpleResultFields("VendorCode");
            queryManager.SetSimpleWhereFields("ItemCode");

            using (CTRecordset recordSet = queryManager.ExecuteSimpleParameters(String.Empty, itemCode))
            {
                int recordCount = recordSet.RecordCount;

                if (recordCount == 0)
                {
                    return new List<string>(1);
                }

                List<string> vendorCodes = new List<string>(1);

                // The loop runs RecordCount times and reads the current row before MoveNext. With
                // three rows it reads rows 1, 2 and 3.
                for (int i = 0; i < recordCount; i++)
                {
                    vendorCodes.Add(recordSet.Fields.Item("VendorCode").Value);
                    recordSet.MoveNext();
                }

                return vendorCodes;
            }
        }


        /// <summary>
        /// Returns the Code of the first preferred-vendors row for the item, or an empty string.
        /// OnClickBefore uses the empty result to decide whether to create a record.
        /// </summary>
        private string GetPreferredVendorsCode(string token, string itemCode)
        {
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OPVR";
            queryManager.SetSimpleResultFields("Code");
            queryManager.SetSimpleWhereFields("U_ItemCode");

            using (CTRecordset recordSet = queryManager.ExecuteSimpleParameters(token, itemCode))
            {
                if (recordSet.RecordCount == 0)
                {
                    return "";
                }
                else
                {
                    return recordSet.Fields.Item("Code").Value;
                }
            }
        }

        /// <summary>
        /// Builds a single bracketed condition U_ItemCode = itemCode for the bill-of-materials
        /// choose-from-list. A null or empty code throws before any condition is built.
        /// </summary>
        private Conditions SetBomCflConditions(string itemCode)
        {
            if (String.IsNullOrEmpty(itemCode))
                throw new Exception("Invalid item code value.");

            Conditions conditions = new Conditions();

            Condition condition = conditions.Add();
            condition.BracketOpenNum = 1;
            condition.Alias = "U_ItemCode";
            condition.Operation = BoConditionOperation.co_EQUAL;
            condition.CondVal = itemCode;
            condition.BracketCloseNum = 1;

            return conditions;
        }

        private void RestoreDeleteMenuItemState(string FormUID)
        {
        }

        /// <summary>
        /// Lists the non-blank warehouse codes of the form's OITW rows in row order, trimmed of
        /// trailing spaces. Rows "A", "" and "B" give ["A", "B"].
        /// </summary>
        private List<string> GetWarehouses(string formUid)
        {
            DBDataSource dataSource = ConnectionHolder.Application.Forms.Item(formUid)
                                      .DataSources.DBDataSources.Item("OITW");

            List<string> warehouses = new List<string>();
            for (int i = 0; i < dataSource.Size; i++)
            {
                var warehouseValue = dataSource.GetValue("WhsCode", i).TrimEnd();

                if (String.IsNullOrEmpty(warehouseValue))
                {
                    continue;
                }

                warehouses.Add(warehouseValue);
            }

            return warehouses;
        }

        /// <summary>
        /// Returns row 0 of EvalSystem from OITM, trimmed. Callers compare it with "S".
        /// </summary>
        private string GetValuationMethod(string formUid)
        {
            DBDataSource dataSource = ConnectionHolder.Application.Forms.Item(formUid)
                                      .DataSources.DBDataSources.Item("OITM");

            return dataSource.GetValue("EvalSystem", 0).TrimEnd();
        }

        /// <summary>
        /// Parses AvgPrice from row 0 of OITM with the invariant culture. "12.5" gives 12.5, and an
        /// empty value throws FormatException.
        /// </summary>
        private double GetCost(string formUid)
        {
            DBDataSource dataSource = ConnectionHolder.Application.Forms.Item(formUid)
                                      .DataSources.DBDataSources.Item("OITM");

            return Convert.ToDouble(dataSource.GetValue("AvgPrice", 0).TrimEnd(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads the displayed text of column "22" of matrix "28" at the event's 1-based row and
        /// converts it with the invariant culture.
        /// </summary>
        private double GetWarehouseCost(string formUid, PItemEvent itemEvent)
        {
            Form form = ConnectionHolder.Application.Forms.Item(formUid);
            Item warehouseMatrixItem = form.Items.Item("28");
            Matrix warehouseMatrix = warehouseMatrixItem.Specific as Matrix;
            Column column = warehouseMatrix.Columns.Item("22");
            Cells cells = column.Cells;
            Cell cell = cells.Item(itemEvent.Row);
            SAPbouiCOM.EditText editText = cell.Specific as SAPbouiCOM.EditText;

            try
            {
                // The return value is computed before the finally releases the chain from the edit
                // text up to the form.
                return Convert.ToDouble(editText.Value, CultureInfo.InvariantCulture);
            }
            finally
            {
                Memory.ReleaseComObject(new object[] { editText, cell, cells, column, warehouseMatrix, warehouseMatrixItem, form });
            }
        }

        /// <summary>
        /// Reapplies the planning item chain from OnFormLoadBefore and puts "inlvdts" under "206".
        /// It then places the pack size label and box one row above items "1880000005" and
        /// "1880000006".
        /// </summary>
        private void Resize(SAPbouiCOM.Form form)
        {
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "1320002076", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimE", "1320002074", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "94", "iLeadTimL", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "104", "iLeadTimE", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "MaxOQtLbl", "94", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "MaxOQtTbx", "104", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "inlvdts", "206", false, true);

            try
            {
                Items items = form.Items;
                Item widthLabelItem = items.Item("1880000005");
                Item widthEditItem = items.Item("1880000006");
                Item packSizeLabelItem = items.Item("PckSizeLbl");
                Item packSizeEditItem = items.Item("PckSizeTbx");

                try
                {
                    // The pack size rows sit directly above the width rows, one pixel apart. A
                    // width label at Top 300 and Height 14 puts the pack size label at Top 285.
                    packSizeLabelItem.Top = widthLabelItem.Top - widthLabelItem.Height - 1;
                    packSizeLabelItem.Left = widthLabelItem.Left;
                    packSizeLabelItem.Width = widthLabelItem.Width;
                    packSizeLabelItem.Height = widthLabelItem.Height;

                    // The edit box copies the width edit box's Left, Width and Height, so the two
                    // pack size items line up with the width items below.
                    packSizeEditItem.Top = widthEditItem.Top - widthEditItem.Height - 1;
                    packSizeEditItem.Left = widthEditItem.Left;
                    packSizeEditItem.Width = widthEditItem.Width;
                    packSizeEditItem.Height = widthEditItem.Height;
                }
                finally
                {
                    Memory.ReleaseComObject(packSizeEditItem);
                    Memory.ReleaseComObject(packSizeLabelItem);
                    Memory.ReleaseComObject(widthEditItem);
                    Memory.ReleaseComObject(widthLabelItem);
                    Memory.ReleaseComObject(items);
                }
            }
            catch
            {
            }
        }
    }
}
