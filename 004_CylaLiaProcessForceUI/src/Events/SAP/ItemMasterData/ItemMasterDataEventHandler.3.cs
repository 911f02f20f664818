/*
 * Handles UI events of form type "150", adding costing, preferred-vendor, planning and lead-time
 * behaviour on top of that form. On load it either adds a costing folder or shows dimension
 * columns, depending on the costing mode. It then applies an XML form update and lays out extra
 * controls, and Resize repeats that layout after each resize. Validation and combo events record
 * edited cost and planning values in the static per-form dictionaries
 * ItemMasterDataForm.ItemCostStatus and ItemPlaningDataStatus, keyed by form UID, while
 * choose-from-list events copy chosen codes into matrix cells or header boxes. Clicking item "29"
 * finds or creates a preferred-vendors document for the current item and opens it linked to this
 * form, and each COM object fetched from the UI is released through Memory.ReleaseComObject in
 * finally blocks.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Queries.ItemDetails;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemMasterData
{
    [EnableEvent("150")]
    internal partial class ItemMasterDataEventHandler : ApplicationItemEvent
    {
        public ItemMasterDataEventHandler()
        {
        }

        #region Events

        /// <summary>
        /// Runs before a click on item "29". When CheckDuplicateForItemVendor passes and the form
        /// is not in find mode, it reads the item code from OITM. It then either opens the existing
        /// preferred-vendors record or creates one seeded from the item's vendor list and opens
        /// that.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "29")
            {
                #region Purchasing Data

                if (OrderRecommendationDataTransferer.CheckDuplicateForItemVendor(""))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // Nothing is opened in find mode, but the click is still cancelled by the
                        // outer finally.
                        if (form.Mode != BoFormMode.fm_FIND_MODE)
                        {
                            var dataSource = form.DataSources;
                            var dbDataSources = dataSource.DBDataSources;
                            var OITM = dbDataSources.Item("OITM");
                            try
                            {
                                // Row 0 of OITM holds the header of the item being shown; trailing
                                // spaces are trimmed, so a code of only blanks counts as empty and
                                // nothing is opened.
                                var itemCode = OITM.GetValue("ItemCode", 0).Trim();

                                if (!string.IsNullOrEmpty(itemCode))
                                {
                                    // An empty result means no preferred-vendors record exists yet
                                    // for this item, so one is created; otherwise the existing
                                    // Code is opened directly.
                                    var portaForm = GetPreferredVendorsCode("", itemCode);

                                    if (string.IsNullOrEmpty(portaForm))
                                    {
                                        // New preferred-vendors document whose header carries the
                                        // item code; one row is added per vendor found in ITM2 for
                                        // this item.
                                        var portaForm1 = (IPreferredVendors)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OPVR);
                                        portaForm1.U_ItemCode = itemCode;

                                        var preferedVendors = GetPreferredVendors("", itemCode);

                                        // The item's own CardCode decides which vendor row becomes
                                        // the default. Every row gets percentage 0 and a validity
                                        // window from the company date to the last day of that
                                        // date's year.
                                        var cardCode = OITM.GetValue("CardCode", 0).Trim();
                                        var NowDate = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate("");
                                        var EndDate = new DateTime(NowDate.Year, 12, 31);
                                        // Without a CardCode the first vendor returned from ITM2
                                        // (i == 0) is marked default; e.g. vendors [A, B, C] give
                                        // defaults Yes, No, No.
                                        if (string.IsNullOrEmpty(cardCode))
                                        {
                                            for (int i = 0; i < preferedVendors.Count; i++)
                                            {

                                                // Each pass selects the current last line (Count -
                                                // 1), fills it and then calls Rows.Add before the
                                                // next vendor.
                                                portaForm1.Rows.SetCurrentLine(portaForm1.Rows.Count - 1);
                                                portaForm1.Rows.U_ItemCode = itemCode;
                                                portaForm1.Rows.U_VendorCode = preferedVendors[i];
                                                portaForm1.Rows.U_IsDefault = i == 0 ? YesNoType.ytYes : YesNoType.ytNo;
                                                portaForm1.Rows.U_Percentage = 0;
                                                portaForm1.Rows.U_StartDate = NowDate;
                                                portaForm1.Rows.U_EndDate = EndDate;
                                                portaForm1.Rows.Add();
                                            }
                                        }
                                        else
                                        {
                                            // With a CardCode, only rows whose vendor equals it
                                            // are marked default. E.g. CardCode B with vendors [A,
                                            // B, C] gives No, Yes, No, and no row is default if B
                                            // is not in the list.
                                            for (int i = 0; i < preferedVendors.Count; i++)
                                            {
                                                portaForm1.Rows.SetCurrentLine(portaForm1.Rows.Count - 1);
                                                portaForm1.Rows.U_ItemCode = itemCode;
                                                portaForm1.Rows.U_VendorCode = preferedVendors[i];
                                                portaForm1.Rows.U_IsDefault = preferedVendors[i] == cardCode ? YesNoType.ytYes : YesNoType.ytNo;
                                                portaForm1.Rows.U_Percentage = 0;
                                                portaForm1.Rows.U_StartDate = NowDate;
                                                portaForm1.Rows.U_EndDate = EndDate;
                                                portaForm1.Rows.Add();
                                            }
                                        }

                                        // A non-zero result from Add means the document was not
                                        // stored; the error is shown and nothing is opened.
                                        var result = portaForm1.Add();

                                        if (result != 0)
                                        {
                                            Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_PreferredVendors_EntryCouldNotBeAdded");
                                            return;
                                        }
                                        else
                                        {
                                            // The new record is opened by its Code and linked back
                                            // to this form through the ParentForm user data
                                            // source. It is then loaded into a fresh document
                                            // object and written back to the form.
                                            var poForm = ProcessForce.API.UI.FormOpener.OpenMasterDataForm("PreferredVendors", portaForm1.Code, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OPVR);
                                            SetParentForm(form.UniqueID, poForm);
                                            IPreferredVendors pvUdo = (IPreferredVendors)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OPVR);
                                            pvUdo.LoadFromForm(poForm);
                                            pvUdo.LoadToForm(poForm);
                                        }
                                    }
                                    else
                                    {
                                        //OpenMasterDataForm
                                        var poForm = ProcessForce.API.UI.FormOpener.OpenMasterDataForm("PreferredVendors", portaForm, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OPVR);
                                        // Same open, link and reload sequence as after a
                                        // successful add, using the Code found in @DORBEFEN_OPVR.
                                        SetParentForm(form.UniqueID, poForm);
                                        IPreferredVendors pvUdo = (IPreferredVendors)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OPVR);
                                        pvUdo.LoadFromForm(poForm);
                                        pvUdo.LoadToForm(poForm);
                                    }
                                }
                            }
                            finally
                            {
                                // Only the data-source objects are released here; the form itself
                                // is released in the outer finally.
                                Core.DI.Tools.Memory.ReleaseComObject(OITM);
                                Core.DI.Tools.Memory.ReleaseComObject(dbDataSources);
                                Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                            }
                        }
                    }
                    finally
                    {
                        // Also runs after the early return on a failed add, so the click is
                        // cancelled and the form released on every path past the duplicate check.
                        SetBubbleEvent(false);
                        Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Pressing the costing folder switches the form to pane 10001, the pane AddCostingFolder
        /// assigned to it. The form is unfrozen in finally even if setting the pane fails.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "CostTab")
            {
                var form = itemEvent.CurrentForm;

                var items = form.Items;
                var item = items.Item("CostTab");
                var folder = (SAPbouiCOM.Folder)item.Specific;

                try
                {
                    // Freezing stops the form from redrawing while the pane level changes.
                    form.Freeze(true);
                    form.PaneLevel = 10001;
                }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(folder);
                    Core.DI.Tools.Memory.ReleaseComObject(item);
                    Core.DI.Tools.Memory.ReleaseComObject(items);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        private bool BillOfMaterialsContainsItemCode(string itemCodeValue, out string bomCode)
        {
            var billOfMaterialTableName = @"@DORBEFEN_BOM1";
            var querymanager = new Core.DI.Database.QueryManager();

            querymanager.SimpleTableName = billOfMaterialTableName;
            querymanager.SetSimpleResultFields(new[] { "Code" });
            querymanager.SetSimpleWhereFields(new[] { "U_ItemCode" });

            using (var recordset = querymanager.ExecuteSimpleParameters("", new object[] { itemCodeValue }))
            {
                if (recordset.RecordCount == 0)
                {
                    bomCode = string.Empty;
                    return false;
                }
                bomCode = recordset.Fields.Item("Code").Value;
            }

            return true;
        }

        /// <summary>
        /// True when the manufacturing-order query for the item returns at least one record.
        /// </summary>
        private bool ManufacturingOrderContainsItemCode(string itemCodeValue)
        {
            var productionDetailsQuery = new ItemDetailsBaseQuerties().GetListOfManufacturingOrderWhereItemIsUsed("", itemCodeValue);

            if (productionDetailsQuery.RecordCount > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Before the bill-of-materials picker opens, its choose-from-list is limited to rows for
        /// the item code stored in ItemMasterDataForm.ItemCodes under
        /// ItemMasterDataContextMenuInitializer.FormUid. A missing dictionary key or an empty code
        /// raises an exception, which is caught here and shown as a status-bar error with its
        /// message.
        /// </summary>
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "bomTbx")
            {
                try
                {
                    itemEvent.CurrentForm.ChooseFromLists.Item("CFL_BillOfMaterials").SetConditions(SetBomCflConditions(ItemMasterDataForm.ItemCodes[ItemMasterDataContextMenuInitializer.FormUid]));
                }
                catch (Exception exc)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemMasterData_BillOfMaterialsCouldNotBeDisplayedException", exc.Message);
                }
            }
        }

        /// <summary>
        /// Acts only when the validated item's value actually changed, recording cost and planning
        /// edits in per-form dictionaries keyed by FormUID.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged)
            {
                switch (itemEvent.ItemUID)
                {
                    // Item "64": the status for this form is replaced, not merged, with one entry
                    // per non-blank warehouse row in OITW, each carrying the header AvgPrice read
                    // by GetCost.
                    case "64":
                        #region AvgCost Changed
                        {
                            var cost = GetCost(FormUID);
                            var warehouses = GetWarehouses(FormUID);

                            // Any earlier status for the form, including per-warehouse edits, is
                            // discarded before the rebuild.
                            if (ItemMasterDataForm.ItemCostStatus.ContainsKey(FormUID))
                                ItemMasterDataForm.ItemCostStatus[FormUID] = new ItemCostUpdateStatus();
                            else
                                ItemMasterDataForm.ItemCostStatus.Add(FormUID, new ItemCostUpdateStatus());

                            foreach (var warehouse in warehouses)
                            {
                                ItemMasterDataForm.ItemCostStatus[FormUID].WarehouseCostStatus.Add(new ItemWarehouseCostStatus(warehouse, cost));
                            }
                        }
                        break;
                    #endregion
                    // Item "248" does the same rebuild only when EvalSystem is "S"; for any other
                    // value the form's cost status is dropped entirely.
                    case "248":
                        #region Standard Cost Changed
                        if (GetValuationMethod(FormUID) == "S")
                        {
                            var cost = GetCost(FormUID);
                            var warehouses = GetWarehouses(FormUID);

                            if (ItemMasterDataForm.ItemCostStatus.ContainsKey(FormUID))
                                ItemMasterDataForm.ItemCostStatus[FormUID] = new ItemCostUpdateStatus();
                            else
                                ItemMasterDataForm.ItemCostStatus.Add(FormUID, new ItemCostUpdateStatus());

                            foreach (var warehouse in warehouses)
                            {
                                ItemMasterDataForm.ItemCostStatus[FormUID].WarehouseCostStatus.Add(new ItemWarehouseCostStatus(warehouse, cost));
                            }
                        }
                        else
                        {
                            if (ItemMasterDataForm.ItemCostStatus.ContainsKey(FormUID))
                                ItemMasterDataForm.ItemCostStatus.Remove(FormUID);
                        }
                        #endregion
                        break;
                    // Matrix "28", column "22": a single warehouse's cost edit, recorded only when
                    // EvalSystem is "S".
                    case "28":
                        switch (itemEvent.ColUID)
                        {
                            case "22":
                                #region Warehouse Cost Changed
                                if (GetValuationMethod(FormUID) == "S")
                                {
                                    var dataSource = itemEvent.CurrentForm.DataSources.DBDataSources.Item("OITW");

                                    // Matrix rows are 1-based while DB data source rows are
                                    // 0-based, hence Row - 1. A row beyond the data source (e.g.
                                    // Row 5 with Size 4) or one with a blank warehouse code is
                                    // ignored.
                                    if ((itemEvent.Row - 1) >= dataSource.Size)
                                    {
                                        break;
                                    }

                                    var warehouse = dataSource.GetValue("WhsCode", itemEvent.Row - 1).TrimEnd();

                                    if (string.IsNullOrEmpty(warehouse))
                                    {
                                        break;
                                    }
                                    // The cost is read from the matrix cell itself at the 1-based
                                    // Row, not from OITW.
                                    var cost = GetWarehouseCost(FormUID, itemEvent);

                                    // Without a status for the form, one is created holding only
                                    // this warehouse. Otherwise the matching warehouse entry is
                                    // updated and flagged IsChanged, or a new entry is appended if
                                    // the warehouse has none yet.
                                    if (!ItemMasterDataForm.ItemCostStatus.ContainsKey(FormUID))
                                    {
                                        ItemMasterDataForm.ItemCostStatus.Add(FormUID, new ItemCostUpdateStatus());
                                        ItemMasterDataForm.ItemCostStatus[FormUID].WarehouseCostStatus.Add(new ItemWarehouseCostStatus(warehouse, cost));
                                    }
                                    else
                                    {
                                        var wcs = ItemMasterDataForm.ItemCostStatus[FormUID].WarehouseCostStatus.Where(x => x.Warehouse == warehouse).FirstOrDefault();

                                        if (wcs != null)
                                        {
                                            wcs.IsChanged = true;
                                            wcs.Cost = cost;
                                        }
                                        else
                                        {
                                            ItemMasterDataForm.ItemCostStatus[FormUID].WarehouseCostStatus.Add(new ItemWarehouseCostStatus(warehouse, cost));
                                        }
                                    }
                                }
                                    #endregion
                                break;
                        }
                        break;
                    // Planning fields: the form's planning status is created on the first edit.
                    // After that, only the property tied to the validated item is overwritten with
                    // the current OITM value, so earlier edits to other fields stay in place.
                    case "97":
                    case "123":
                    case "1320002074":
                    case "iLeadTimE":
                    case "104":
                    case "MaxOQtTbx":
                        if (!ItemMasterDataForm.ItemPlaningDataStatus.ContainsKey(FormUID))
                            ItemMasterDataForm.ItemPlaningDataStatus.Add(FormUID, new ItemPlaningDataUpdateStatus());

                        var planingData = ItemMasterDataForm.ItemPlaningDataStatus[FormUID];

                        switch (itemEvent.ItemUID)
                        {
                            //Order Multiple
                            case "97":
                                // GetDoubleValue and GetIntValue parse with the invariant culture,
                                // so the data source string must use '.' as decimal separator; a
                                // blank value throws and is not caught in this handler.
                                planingData.OrderMultiple = GetDoubleValue(FormUID, "OrdrMulti");
                                break;
                            //Lead Time
                            case "123":
                                planingData.LeadTime = GetIntValue(FormUID, "LeadTime");
                                break;
                            //Tolerance Days
                            case "1320002074":
                                planingData.ToleranceDays = GetIntValue(FormUID, "ToleranDay");
                                break;
                            //Internal LeadTime
                            case "iLeadTimE":
                                // Internal lead time is kept as text; its format is checked
                                // beforehand in OnValidateBefore.
                                planingData.InternalLeadTime = GetStringValue(FormUID, "U_ILeadTime");
                                break;
                            //Min Order Quantity
                            case "104":
                                planingData.MinimumOrderQuantity = GetDoubleValue(FormUID, "MinOrdrQty");
                                break;
                            //Max Order Quantity
                            case "MaxOQtTbx":
                                planingData.MaximumOrderQuantity = GetDoubleValue(FormUID, "U_MaxOrdrQty");
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Reads row 0 of OITM on the form looked up by UID and trims trailing spaces; the numeric
        /// helpers below build on it.
        /// </summary>
        private string GetStringValue(string formUid, string fieldName)
        {
            return Core.Connection.ConnectionHolder.Application.Forms.Item(formUid).DataSources.DBDataSources.Item("OITM").GetValue(fieldName, 0).TrimEnd();
        }

        private int GetIntValue(string formUid, string fieldName)
        {
            // Convert.ToInt32 accepts only integer text: "7" gives 7, while "7.0" or "" throw a
            // FormatException.
            return Convert.ToInt32(GetStringValue(formUid, fieldName), System.Globalization.CultureInfo.InvariantCulture);
        }

        private double GetDoubleValue(string formUid, string fieldName)
        {
            // E.g. "12.500000" gives 12.5 under the invariant culture, whatever the client's
            // regional settings.
            return Convert.ToDouble(GetStringValue(formUid, fieldName), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Combo selections on items "73", "49" and "36" update the same per-form planning status
        /// as OnValidateAfter. There is no ItemChanged check, so every selection stores the current
        /// value.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "73":
                case "49":
                case "36":
                    if (!ItemMasterDataForm.ItemPlaningDataStatus.ContainsKey(FormUID))
                        ItemMasterDataForm.ItemPlaningDataStatus.Add(FormUID, new ItemPlaningDataUpdateStatus());

                    var planingData = ItemMasterDataForm.ItemPlaningDataStatus[FormUID];

                    switch (itemEvent.ItemUID)
                    {
                        //Material Requirement Planning System
                        case "73":
                            planingData.PlaningMethod = GetStringValue(FormUID, "PlaningSys");
                            break;
                        //Procurement Method
                        case "49":
                            planingData.ProcurementMethod = GetStringValue(FormUID, "PrcrmntMtd");
                            break;
                        //Order Interval
                        case "36":
                            // Order interval is stored as an integer parsed from OITM's OrdrIntrvl
                            // field.
                            planingData.OrderInterval = GetIntValue(FormUID, "OrdrIntrvl");
                            break;
                    }
                    break;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            RestoreDeleteMenuItemState(FormUID);
        }

        /// <summary>
        /// On close, the form's entry in ItemMasterDataForm.ItemCodes is removed and
        /// phantomValueChanged is reset.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            RestoreDeleteMenuItemState(FormUID);
            if (ItemMasterDataForm.ItemCodes.ContainsKey(FormUID))
                ItemMasterDataForm.ItemCodes.Remove(FormUID);

            phantomValueChanged = false;
        }

        /// <summary>
        /// Repositions the added controls after every resize. Any exception from Resize is
        /// swallowed so a layout failure does not interrupt the resize, and the form object is
        /// released in all cases.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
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
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Copies the first selected row's cflField value into the cell of column fieldId on matrix
        /// "28" at the event's row. It returns without writing when the table is null, has no rows
        /// or the value is empty, and errors from setting the cell text are ignored.
        /// </summary>
        private void SetChooseFromListData(DataTable dataTable, PItemEvent itemEvent, string fieldId, string cflField)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                if (dataTable == null)
                {
                    return;
                }

                var dataRows = dataTable.Rows;

                try
                {
                    // The row collection is released in finally even on this early return.
                    if (dataRows.Count <= 0)
                    {
                        return;
                    }
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                }

                // Only the first selected row is used, even when several were chosen.
                var chooseValue = dataTable.GetValue(cflField, 0).ToString();

                if (string.IsNullOrEmpty(chooseValue))
                {
                    return;
                }
                var items = form.Items;
                var item = items.Item("28");
                var matrix = (SAPbouiCOM.Matrix)item.Specific;
                var columns = matrix.Columns;
                var column = columns.Item(fieldId);

                var cells = column.Cells;
                // Row comes straight from the event and is used as the matrix's 1-based row index.
                var cell = cells.Item(itemEvent.Row);

                try
                {
                    var cellEditTextBox = (SAPbouiCOM.EditText)cell.Specific;

                    try
                    {
                        cellEditTextBox.Value = chooseValue;
                    }
                    catch
                    {

                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(cellEditTextBox);
                    }
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(cell);
                    Core.DI.Tools.Memory.ReleaseComObject(cells);
                    Core.DI.Tools.Memory.ReleaseComObject(column);
                    Core.DI.Tools.Memory.ReleaseComObject(columns);
                    Core.DI.Tools.Memory.ReleaseComObject(matrix);
                    Core.DI.Tools.Memory.ReleaseComObject(item);
                    Core.DI.Tools.Memory.ReleaseComObject(items);
                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Header counterpart of SetChooseFromListData: same guards, but it writes into the edit
        /// text editTextId on the form instead of a matrix cell.
        /// </summary>
        private void SetHeaderChooseFromListData(DataTable dataTable, PItemEvent itemEvent, string editTextId, string cflField)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                if (dataTable == null)
                {
                    return;
                }

                var dataRows = dataTable.Rows;

                try
                {
                    if (dataRows.Count <= 0)
                    {
                        return;
                    }
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                }

                var chooseValue = dataTable.GetValue(cflField, 0).ToString();

                if (string.IsNullOrEmpty(chooseValue))
                {
                    return;
                }
                var items = form.Items;
                var item = items.Item(editTextId);

                var cellEditTextBox = (SAPbouiCOM.EditText)item.Specific;

                try
                {
                    cellEditTextBox.Value = chooseValue;
                }
                catch
                {

                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(cellEditTextBox);
                    Core.DI.Tools.Memory.ReleaseComObject(item);
                    Core.DI.Tools.Memory.ReleaseComObject(items);
                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Dispatches on the choose-from-list UID. The bill-of-materials list opens the chosen BOM
        /// and the hidden costing list opens its item-costing record. The dimension and project
        /// lists copy the chosen OcrCode or PrjCode into matrix columns or header boxes, and the
        /// selected-objects table and the event are released in finally.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = (ChooseFromListEvent)itemEvent.CFL_Event;
            var dataTable = cflEvent.SelectedObjects;

            try
            {
                if (dataTable != null)
                {
                    // Failure to open the bill of materials is ignored without a message.
                    if (cflEvent.ChooseFromListUID == "CFL_BillOfMaterials")
                    {
                        try
                        {
                            var bomCode = dataTable.GetValue("Code", 0).ToString();
                            API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, API.Core.ObjectTypes.DORBEFEN_OBOM);
                        }
                        catch
                        {
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "DORBEFEN_HiddenItemCosting")
                    {
                        #region Costing

                        // The hidden costing list supplies an item-costing Code. The record is
                        // opened and loaded, and a cost category of "000" initializes the
                        // total-cost holder for that costing form's UID.
                        var form = itemEvent.CurrentForm;

                        try
                        {
                            var itemCode = dataTable.GetValue("Code", 0).ToString();

                            // An empty code returns early, but the finally below still runs.
                            if (string.IsNullOrEmpty(itemCode))
                            {
                                return;
                            }

                            var itemCostingForm = API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_CITC", itemCode, API.Core.ObjectTypes.DORBEFEN_OITC, true);

                            var itemCosting = (API.Documents.Costing.ItemCosting.IItemCosting)API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OITC);

                            itemCosting.LoadFromForm(itemCostingForm);

                            if (itemCosting.U_CostCategoryCode == "000")
                            {
                                UI.Events.Custom.Costing.ItemCosting.ItemCostingTools.InitializeTotalCostHolder(itemCostingForm.UniqueID, itemCosting);
                            }
                        }
                        catch (Exception e)
                        {
                            // Errors are both logged through ExceptionHandler and shown on the
                            // status bar.
                            Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                            Core.UI.Tools.StatusBarTools.DisplayErrorMessage(e.Message);
                        }
                        finally
                        {
                            // HdnItmCst is cleared in every outcome: success, error or early
                            // return.
                            form.DataSources.UserDataSources.Item("HdnItmCst").ValueEx = "";
                        }
                        #endregion
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_OcrCode")
                    {
                        // Row-level lists map each choose-from-list to its matrix column, e.g.
                        // CFL_OcrCode3 fills U_OcrCode3 with the chosen OcrCode.
                        SetChooseFromListData(dataTable, itemEvent, "U_OcrCode", "OcrCode");
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_OcrCode2")
                    {
                        SetChooseFromListData(dataTable, itemEvent, "U_OcrCode2", "OcrCode");
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_OcrCode3")
                    {
                        SetChooseFromListData(dataTable, itemEvent, "U_OcrCode3", "OcrCode");
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_OcrCode4")
                    {
                        SetChooseFromListData(dataTable, itemEvent, "U_OcrCode4", "OcrCode");
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_OcrCode5")
                    {
                        SetChooseFromListData(dataTable, itemEvent, "U_OcrCode5", "OcrCode");
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_ProjectCode")
                    {
                        SetChooseFromListData(dataTable, itemEvent, "U_ProjectCode", "PrjCode");
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_HeaderOcrCode")
                    {
                        // Header lists fill the edit texts Dist1Tbx to Dist5Tbx and ProjectTbx,
                        // which SetCostingControls lays out on load.
                        SetHeaderChooseFromListData(dataTable, itemEvent, "Dist1Tbx", "OcrCode");
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_HeaderOcrCode2")
                    {
                        SetHeaderChooseFromListData(dataTable, itemEvent, "Dist2Tbx", "OcrCode");
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_HeaderOcrCode3")
                    {
                        SetHeaderChooseFromListData(dataTable, itemEvent, "Dist3Tbx", "OcrCode");
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_HeaderOcrCode4")
                    {
                        SetHeaderChooseFromListData(dataTable, itemEvent, "Dist4Tbx", "OcrCode");
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_HeaderOcrCode5")
                    {
                        SetHeaderChooseFromListData(dataTable, itemEvent, "Dist5Tbx", "OcrCode");
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_HeaderProjectCode")
                    {
                        SetHeaderChooseFromListData(dataTable, itemEvent, "ProjectTbx", "PrjCode");
                    }
                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                Core.DI.Tools.Memory.ReleaseComObject(cflEvent);
            }
        }

        #endregion Events

        #region Initialization
        /// <summary>
        /// Only events from form type "150" reach this handler's overrides.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "150";
        }

        #endregion Initialization
        #region Costing

        /// <summary>
        /// Before load, the costing layout is chosen by IsItemCostManagedByWarehouses. When it is
        /// false, the costing folder is added and the matrix dimension columns are hidden; when it
        /// is true, the columns are made visible and no folder is added. The XML update then runs
        /// before SetCostingControls and the positioning calls, which look up their items by id
        /// afterwards.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                if (!API.DynamicCosting.Restoration.ItemCostingRestorationManager.IsItemCostManagedByWarehouses)
                {
                    AddCostingFolder(form);
                    HideDimensionColumns(form, false);
                }
                else
                {
                    HideDimensionColumns(form, true);
                }

                ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(form, itemEvent.FormTypeEx, "UI/Forms/SAP/ItemMasterData/DORBEFEN_ItemMasterDataForm.xml", "ItmMstData");

                SetCostingControls(form);

                // Order matters because each call positions an item under one placed by an earlier
                // call (iLeadTimL then 94 then MaxOQtLbl, iLeadTimE then 104 then MaxOQtTbx).
                // Reordering would place items against outdated positions, and Resize repeats the
                // same chain.
                CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "1320002076", true, true);
                CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimE", "1320002074", true, true);
                CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "94", "iLeadTimL", true, true);
                CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "104", "iLeadTimE", true, true);
                CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "MaxOQtLbl", "94", true, true);
                CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "MaxOQtTbx", "104", true, true);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Lays out three stacked columns of six controls each, one per distribution rule plus the
        /// project. Items ending in Lbl take the left, height and width minus 20 of item "76".
        /// Items ending in Tbx take the left, width and height of item "80", and links sit 17 units
        /// left of item "80" at a fixed 13 by 14 size.
        /// </summary>
        private void SetCostingControls(SAPbouiCOM.Form form)
        {
            var items = form.Items;

            var leftItem = items.Item("76");
            var rightItem = items.Item("80");

            var valueLeft = leftItem.Left;
            var valueTop = leftItem.Top;
            var valueWidth = leftItem.Width - 20;
            var valueHeight = leftItem.Height;

            var labelLeft = rightItem.Left;
            var labelTop = rightItem.Top;
            var labelWidth = rightItem.Width;
            var labelHeight = rightItem.Height;

            var labelsLeft = labelLeft - 17;
            var labelsTop = valueTop - 1;
            var labelsWidth = 13;
            var labelsHeight = 14;

            // Vertical step between rows is one item height plus 1; e.g. height 14 gives tops 100,
            // 115, 130 and so on when item "76" is at top 100.
            var valueSamePosTop = valueHeight + 1;

            var distributionRuleDescriptions = new List<string>(1)
            {
                "Dist1Lbl",
                "Dist2Lbl",
                "Dist3Lbl",
                "Dist4Lbl",
                "Dist5Lbl",
                "ProjectLbl",
            };
            var distributionRuleLinks = new List<string>(1)
            {
                "Dist1Lnk",
                "Dist2Lnk",
                "Dist3Lnk",
                "Dist4Lnk",
                "Dist5Lnk",
                "ProjectLnk",
            };
            var distributionRuleValues = new List<string>(1)
            {
                "Dist1Tbx",
                "Dist2Tbx",
                "Dist3Tbx",
                "Dist4Tbx",
                "Dist5Tbx",
                "ProjectTbx",
            };


            try
            {
                var leftPos = valueTop;

                foreach (var description in distributionRuleDescriptions)
                {
                    var item = items.Item(description);

                    try
                    {
                        item.Left = valueLeft;
                        item.Top = leftPos;
                        item.Width = valueWidth;
                        item.Height = valueHeight;
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(item);
                    }
                    leftPos += valueSamePosTop;
                }

                // Links start one unit above the Lbl column's top so they line up with its first
                // row, then step by the same amount.
                leftPos = labelsTop;

                foreach (var link in distributionRuleLinks)
                {
                    var item = items.Item(link);

                    try
                    {
                        item.Left = labelsLeft;
                        item.Top = leftPos;
                        item.Width = labelsWidth;
                        item.Height = labelsHeight;
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(item);
                    }
                    leftPos += valueSamePosTop;
                }

                // The Tbx column starts at item "80"'s own top, not item "76"'s.
                leftPos = labelTop;

                foreach (var value in distributionRuleValues)
                {
                    var item = items.Item(value);

                    try
                    {
                        item.Left = labelLeft;
                        item.Top = leftPos;
                        item.Width = labelWidth;
                        item.Height = labelHeight;
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(item);
                    }

                    leftPos += valueSamePosTop;
                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Sets the Visible property of the six dimension and project columns of matrix "28" to the
        /// given value: true makes them visible, false hides them.
        /// </summary>
        private void HideDimensionColumns(SAPbouiCOM.Form form, bool visible)
        {
            var items = form.Items;
            var item = items.Item("28");
            var matrix = (SAPbouiCOM.Matrix)item.Specific;
            var columns = matrix.Columns;
            try
            {
                var columnIds = new List<string>(1) { "U_OcrCode", "U_OcrCode2", "U_OcrCode3", "U_OcrCode4", "U_OcrCode5", "U_ProjectCode" };
                foreach (var columnId in columnIds)
                {
                    // Each column is released right after use, and errors setting Visible are
                    // swallowed so the remaining columns are still processed.
                    var column = columns.Item(columnId);
                    try
                    {
                        column.Visible = visible;
                    }
                    catch
                    {

                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(column);
                    }
                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(columns);
                Core.DI.Tools.Memory.ReleaseComObject(matrix);
                Core.DI.Tools.Memory.ReleaseComObject(item);
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Adds folder CostTab directly to the right of folder "1320002069" with the same top,
        /// width and height; e.g. a reference at left 200 with width 80 gives left 280.
        /// </summary>
        private void AddCostingFolder(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            var referenceItem = items.Item("1320002069");

            var item = items.Add(@"CostTab", SAPbouiCOM.BoFormItemTypes.it_FOLDER);


            try
            {
                item.Left = referenceItem.Left + referenceItem.Width;
                item.Top = referenceItem.Top;
                item.Height = referenceItem.Height;
                item.Width = referenceItem.Width;

                var folder = (SAPbouiCOM.Folder)item.Specific;

                try
                {
                    // Grouping with the reference folder makes the tabs mutually exclusive, and
                    // pane 10001 is the pane OnItemPressedAfter selects. AffectsFormMode false
                    // keeps a tab click from changing the form mode.
                    folder.GroupWith("1320002069");
                    folder.Caption = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_CostingFolder");
                    folder.AutoPaneSelection = true;
                    folder.Pane = 10001;
                    item.AffectsFormMode = false;
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(folder);
                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(item);
                Core.DI.Tools.Memory.ReleaseComObject(referenceItem);
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        #endregion
        #region Lead Time Management
        /// <summary>
        /// Rejects an internal lead time that ValidateInternalLeadTime does not accept: an error is
        /// shown and SetBubbleEvent(false) cancels the event. Exceptions from the check are
        /// registered and displayed without cancelling it.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iLeadTimE")
            {
                var form = itemEvent.CurrentForm;
                Item item = form.Items.Item("iLeadTimE");
                EditText eb = item.Specific as EditText;
                try
                {
                    // The value is handed to the validator as the typed text of the edit box.
                    if (!Core.UI.Tools.DateAndTimeConversionsToolClass.ValidateInternalLeadTime(eb.Value.ToString()))
                    {
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"),
                                SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(item, eb);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }
        #endregion
        /// <summary>
        /// Writes the calling form's UID into the ParentForm user data source of the opened form;
        /// that data source must exist on the target form.
        /// </summary>
        private void SetParentForm(string parentFormId, SAPbouiCOM.Form form)
        {
            var dataSource = form.DataSources;

            var userDataSources = dataSource.UserDataSources;
            var userDataSource = userDataSources.Item("ParentForm");
            try
            {
                userDataSource.ValueEx = parentFormId;
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                Core.DI.Tools.Memory.ReleaseComObject(dataSource);
            }
        }
        /// <summary>
        /// Collects every VendorCode row in ITM2 for the item, in the recordset's order. No rows
        /// gives an empty list, so OnClickBefore then adds a preferred-vendors document without
        /// vendor rows.
        /// </summary>
        private List<string> GetPreferredVendors(string token, string itemCode)
        {
            const string tableName = "ITM2";
            var query = new CylaLia.Core.DI.Database.QueryManager();
            query.SimpleTableName = tableName;
            query.SetSimpleResultFields(new[] { "VendorCode" });
            query.SetSimpleWhereFields(new[] { "ItemCode" });

            using (var recordset = query.ExecuteSimpleParameters(token, new object[] { itemCode }))
            {
                var recordCount = recordset.RecordCount;
                if (recordCount == 0)
                    return new List<string>(1);

                var result = new List<string>(1);

                for (int i = 0; i < recordCount; i++)
                {
                    result.Add(recordset.Fields.Item("VendorCode").Value);
                    recordset.MoveNext();
                }

                return result;
            }
        }
        private string GetPreferredVendorsCode(string token, string itemCode)
        {
            const string tableName = "@DORBEFEN_OPVR";
            var query = new CylaLia.Core.DI.Database.QueryManager();
            query.SimpleTableName = tableName;
            query.SetSimpleResultFields(new[] { "Code" });
            query.SetSimpleWhereFields(new[] { "U_ItemCode" });

            using (var recordset = query.ExecuteSimpleParameters(token, new object[] { itemCode }))
            {
                if (recordset.RecordCount == 0)
                    return "";
                return recordset.Fields.Item("Code").Value;
            }
        }

        /// <summary>
        /// Builds a single condition, U_ItemCode equal to the item code, inside one bracket pair; a
        /// null or empty code throws instead.
        /// </summary>
        private SAPbouiCOM.Conditions SetBomCflConditions(string itemCode)
        {
            if (string.IsNullOrEmpty(itemCode))
                throw new Exception("Invalid item code value.");

            SAPbouiCOM.Conditions newConditions = new SAPbouiCOM.Conditions();
            SAPbouiCOM.Condition newCondition = newConditions.Add();
            newCondition.BracketOpenNum = 1;
            newCondition.Alias = "U_ItemCode";
            newCondition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
            newCondition.CondVal = itemCode;
            newCondition.BracketCloseNum = 1;
            return newConditions;
        }

        private void RestoreDeleteMenuItemState(string FormUID)
        {
        }
        /// <summary>
        /// Returns the non-blank, trailing-trimmed warehouse codes of every OITW row on the form;
        /// e.g. rows "01 ", "" and "02" give ["01", "02"].
        /// </summary>
        private List<string> GetWarehouses(string formUid)
        {
            var warehouseDataSource = Core.Connection.ConnectionHolder.Application.Forms.Item(formUid).DataSources.DBDataSources.Item("OITW");
            var result = new List<string>();
            for (var i = 0; i < warehouseDataSource.Size; i++)
            {
                var warehouse = warehouseDataSource.GetValue("WhsCode", i).TrimEnd();

                if (!string.IsNullOrEmpty(warehouse))
                {
                    result.Add(warehouse);
                }
            }

            return result;
        }
        /// <summary>
        /// EvalSystem of the item, trimmed; compared to "S" before any standard-cost tracking.
        /// </summary>
        private string GetValuationMethod(string formUid)
        {
            return Core.Connection.ConnectionHolder.Application.Forms.Item(formUid).DataSources.DBDataSources.Item("OITM").GetValue("EvalSystem", 0).TrimEnd();
        }
        /// <summary>
        /// Header AvgPrice parsed with the invariant culture; used as the cost for every warehouse
        /// when the whole status is rebuilt.
        /// </summary>
        private double GetCost(string formUid)
        {
            return Convert.ToDouble(Core.Connection.ConnectionHolder.Application.Forms.Item(formUid).DataSources.DBDataSources.Item("OITM").GetValue("AvgPrice", 0).TrimEnd(), System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Reads the text of column "22" in matrix "28" at the event's 1-based row and parses it
        /// with the invariant culture.
        /// </summary>
        private double GetWarehouseCost(string formUid, PItemEvent itemEvent)
        {
            return Convert.ToDouble((((SAPbouiCOM.Matrix)Core.Connection.ConnectionHolder.Application.Forms.Item(formUid).Items.Item("28").Specific).Columns.Item("22").Cells.Item(itemEvent.Row).Specific as SAPbouiCOM.EditText).Value, System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Re-applies the lead-time and order-quantity positioning chain, plus inlvdts under "206".
        /// It then puts the pack-size label and box just above items "1880000005" and "1880000006",
        /// and exceptions from that pack-size step are ignored.
        /// </summary>
        private void Resize(SAPbouiCOM.Form form)
        {
            CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "1320002076", true, true);
            CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimE", "1320002074", true, true);
            CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "94", "iLeadTimL", true, true);
            CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "104", "iLeadTimE", true, true);
            CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "MaxOQtLbl", "94", true, true);
            CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "MaxOQtTbx", "104", true, true);
            CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(form, "inlvdts", "206", false, true);
            try
            {
                var items = form.Items;

                var wgItm = items.Item("1880000005");
                var odpwItm = items.Item("1880000006");

                var dOdpwLbl = items.Item("PckSizeLbl");
                var dOdpwTbx = items.Item("PckSizeTbx");

                try
                {
                    // Top is one reference height plus 1 above the reference; e.g. reference top
                    // 200 and height 14 give 185.
                    dOdpwLbl.Top = wgItm.Top - wgItm.Height - 1;
                    dOdpwLbl.Left = wgItm.Left;
                    dOdpwLbl.Width = wgItm.Width;

                    dOdpwLbl.Height = wgItm.Height;
                    dOdpwTbx.Top = odpwItm.Top - odpwItm.Height - 1;
                    dOdpwTbx.Left = odpwItm.Left;
                    dOdpwTbx.Width = odpwItm.Width;
                    dOdpwTbx.Height = odpwItm.Height;
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(dOdpwTbx);
                    Core.DI.Tools.Memory.ReleaseComObject(dOdpwLbl);
                    Core.DI.Tools.Memory.ReleaseComObject(odpwItm);
                    Core.DI.Tools.Memory.ReleaseComObject(wgItm);
                    Core.DI.Tools.Memory.ReleaseComObject(items);
                }
            }
            catch { }
        }
    }

}
