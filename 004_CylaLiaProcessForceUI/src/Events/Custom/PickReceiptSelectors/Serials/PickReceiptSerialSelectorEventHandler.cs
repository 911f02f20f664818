/*
 * Handles SAP Business One UI events for the pick receipt serial selector form, where serial
 * numbers for the lines of a parent pick receipt form are entered, checked and written back.
 * Pressing a row in the items grid saves the serials of the previously pressed row and loads those
 * of the new one; the pressed row is tracked per form UID in _lastSelectedRows. Pressing "1" in
 * update mode checks dtSerials for duplicates and database conflicts, recounts picked quantities
 * on the pick receipt resource held in FormDataHolder, copies UDF values onto picked lines, loads
 * the resource into the parent form and puts that form in update mode. Other handlers fill bin and
 * revision values in dtSerials from selector results, open linked master data and rebuild the
 * allocation button's choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Resources.PickAndPack;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Serials {
    [EnableEvent("DORBEFEN_PReceiptSerSel")]
    partial class PickReceiptSerialSelectorEventHandler : ApplicationItemEvent {
        // The last pressed row of the items grid, keyed by the selector's form UID.
        private Dictionary<string, int> _lastSelectedRows;

        /// <summary>
        /// Creates the per-form row map before reading the layout; an exception while loading the
        /// layout is rethrown, so the constructor fails with it.
        /// </summary>
        public PickReceiptSerialSelectorEventHandler() : base() {
            _lastSelectedRows = new Dictionary<string, int>();

            // Configuration of width & height of dialog && optic layout
            InitializeFormResizeInfo();
        }

        /// <summary>
        /// Builds formresizer from the form's XML definition, which OnFormResizeAfter later uses.
        /// The path is built from System.Environment.CurrentDirectory, so it depends on the process
        /// working directory at the time the handler is created.
        /// </summary>
        public void InitializeFormResizeInfo() {
            try {
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + "/UI/Forms/Custom/PickReceiptSelectors/Serials/DORBEFEN_PickReceiptSerialSelectorForm.xml"    );
            }
            catch (Exception ex) {
                throw;
            }
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent) {
            try {
                // Negative row indexes are ignored, so only real grid rows change the loaded
                // serials.
                if ((itemEvent.ItemUID == "grdItms" && itemEvent.Row >= 0)) {
                    // Saves only when switching to a different row. Pressing the same row again
                    // just reloads it, and the first press on a form has no earlier row to save.
                    if (_lastSelectedRows.ContainsKey(itemEvent.FormUID) && _lastSelectedRows[itemEvent.FormUID] != itemEvent.Row) {
                        PickReceiptHelper.SaveSerialsForSelectedRow(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]);
                    }

                    (itemEvent.CurrentForm.Items.Item("grdItms").Specific as Grid).Rows.SelectedRows.Add(itemEvent.Row);
                    // Loads the pressed line's serials into the serial grid; recording the row
                    // afterwards makes the next switch save this row's edits.
                    PickReceiptHelper.LoadSerialsForSelectedLine(itemEvent.CurrentForm, itemEvent.Row);
                    _lastSelectedRows[itemEvent.FormUID] = itemEvent.Row;
                }

                // btnGenSer generates serial numbers for the form through the helper.
                if (itemEvent.ItemUID == "btnGenSer") {
                    PickReceiptHelper.GenerateSerialNumbers(itemEvent.CurrentForm);
                }

                // Commit path for "1" in update mode: the parent pick receipt form is updated from
                // this selector before the press continues.
                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE && itemEvent.ItemUID == "1") {
                    // udsFather holds the UID of the parent form, which is looked up among the
                    // open application forms.
                    var udsFather = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsFather").Value;
                    Form PrForm = Core.Connection.ConnectionHolder.Application.Forms.Item(udsFather);
                    var dtSerials = itemEvent.CurrentForm.DataSources.DataTables.Item("dtSerials");
                    // Set true only when validation blocks the commit; the finally block reads it
                    // to leave the parent form's mode unchanged in that case.
                    var alreadyUpdated = false;
                    try {
                        // Freezes the parent form while its resource is rebuilt and reloaded; the
                        // finally block unfreezes it even after the early return or an exception.
                        PrForm.Freeze(true);
                        // If no line in grdItms was ever pressed on this form, the selected grid row
                        // (or the first row) is loaded and used, because _lastSelectedRows only gets an
                        // entry there.
                        if (!_lastSelectedRows.ContainsKey(itemEvent.FormUID)) {
                            var grdSelRows = (itemEvent.CurrentForm.Items.Item("grdItms").Specific as Grid).Rows.SelectedRows;
                            // With no grid selection the first row, 0, is used; otherwise the
                            // first selected row in row order.
                            _lastSelectedRows[itemEvent.FormUID] = grdSelRows.Count > 0 ? grdSelRows.Item(0, BoOrderType.ot_RowOrder) : 0;
                            PickReceiptHelper.LoadSerialsForSelectedLine(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]);
                        }
                        // ValidationsForLines returns true only for blocking problems; cancelling
                        // the bubble stops the default handling of the press. The return still
                        // runs the finally block.
                        alreadyUpdated = ValidationsForLines(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]);
                        if (alreadyUpdated) {
                            SetBubbleEvent(false);
                            return;
                        }

                        // Saves the current row's serials before the resource is read, so unsaved
                        // edits in the serial grid are included.
                        PickReceiptHelper.SaveSerialsForSelectedRow(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]);
                        // The resource is stored per form UID under the key "pOrderUdo".
                        API.Documents.PickReceipt.IPickReceipt pr = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "pOrderUdo");
                        // Only filled required lines whose item manage type is "S" get their
                        // picked quantity recounted.
                        var validRequiredItems = pr.RequiredItems.Where(ri => (ri as API.Documents.PickReceipt.PickReceiptRequiredItems).IsRowFilled() && Core.DI.Tools.ItemUtils.GetItemManageType(string.Empty, ri.U_ItemCode) == "S");

                        foreach (var requiredItem in validRequiredItems) {
                            // Each filled, not receipted picked row for the line counts as one
                            // unit, whatever its U_Quantity. Example: three filled picked rows
                            // with U_ReqItmLn 2, one of them with U_Receipted "Y", give
                            // U_PickedQty 2.
                            requiredItem.U_PickedQty = pr.PickedItems.Where(pi => (pi as API.Documents.PickReceipt.PickReceiptPickedItems).IsRowFilled()
                                && pi.U_ReqItmLn == requiredItem.U_LineNum && pi.U_Receipted != "Y").Count();
                        }

                        // Bin allocations are recomputed for every required line, including lines
                        // skipped above, by moving the collection's current line.
                        for (var i = 0; i < pr.RequiredItems.Count; i++) {
                            pr.RequiredItems.SetCurrentLine(i);
                            (pr.RequiredItems as API.Documents.PickReceipt.PickReceiptRequiredItems).SetBinAllocations();
                        }

                        // Position in dtSerials, advanced once per matching picked row.
                        var rowIndex = 0;
                        // Assumes the current line's picked rows line up with dtSerials rows by
                        // position. A field missing from the data table is skipped silently, so only
                        // UDFs present as columns are copied.
                        int currentLineNum = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPickItms").GetValue("LineNum", _lastSelectedRows[itemEvent.FormUID]);
                        foreach (var picked in pr.PickedItems.Where(x => x.U_ReqItmLn == currentLineNum)) {
                            foreach (var fieldName in pr.PickedItems.UDFItems.getUDFNames()) {
                                try {
                                    picked.UDFItems.Item(fieldName).Value = dtSerials.GetValue(fieldName, rowIndex);
                                }
                                catch { }
                            }
                            rowIndex++;
                        }

                        // The rebuilt resource is loaded into the parent form before the quantity
                        // check; that check only shows a non-error message and does not cancel the
                        // press.
                        pr.LoadToForm(PrForm);
                        ValidateIfRequiredPickedQtyAndPickedSelectedQuantitiesAreSame(itemEvent.CurrentForm, pr);
                    }
                    finally {
                        PrForm.Freeze(false);
                        if (!alreadyUpdated) {
                            // Only a parent form in OK mode is moved to update mode so it asks to
                            // be saved; other modes, and blocked commits, keep their mode.
                            if (PrForm.Mode == BoFormMode.fm_OK_MODE)
                                PrForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }

                }

                // Pressing "1" in OK mode drops the data stored for this form UID in
                // FormDataHolder.
                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE && itemEvent.ItemUID == "1") {
                    FormDataHolder.Clear(itemEvent.CurrentForm.UniqueID);
                }

                // btnClAlloc clears the bin locations assigned to the serial rows.
                if (itemEvent.ItemUID == "btnClAlloc") {
                    PickReceiptHelper.ClearSerialBinLocations(itemEvent.CurrentForm);
                }
            }
            catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// Returns true only for blocking problems: a duplicate identifier in dtSerials, or an OSRN
        /// match with quantity 1; both are shown as error messages. A serial found at another pick
        /// and an OSRN match with quantity 0 only produce non-error messages and let the commit
        /// continue.
        /// </summary>
        private bool ValidationsForLines(Form form, int selectedItem) {
            if (ValidateIfThereIsDuplicateInDataTable(form)) {
                Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ThereIsSerialDuplicateInTheForm"), BoMessageTime.bmt_Medium, true);
                return true;
            }

            // This check only warns; its result never blocks.
            if (ValidateIfThereIsSerialAtOtherPick(form, out var serialInTupleValue)) {
                Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ThereIsSerialAtOtherPick", serialInTupleValue.Item1, serialInTupleValue.Item2, serialInTupleValue.Item3, serialInTupleValue.Item4), BoMessageTime.bmt_Medium, false);
            }

            var dtItems = form.DataSources.DataTables.Item("dtPickItms");
            // Item and warehouse are taken from the selected row of dtPickItms and limit the OSRN
            // query.
            string itemCode = dtItems.GetValue("ItemCode", selectedItem);
            string whsCode = dtItems.GetValue("WhsCode", selectedItem);
            if (ValidateIfSerialIsPresentInOSRN(form, itemCode, whsCode, out var quantityOSRQ, out serialInTupleValue)) {
                // Quantity 0 warns and quantity 1 blocks; any other quantity shows no message and
                // does not block. Example: quantityOSRQ 2 leads to a false return.
                if (quantityOSRQ == 0) {
                    Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ThereIsSerialAtOSRNButNotInWarehouse", serialInTupleValue.Item1, serialInTupleValue.Item2, serialInTupleValue.Item3, serialInTupleValue.Item4), BoMessageTime.bmt_Medium, false);
                }
                else if (quantityOSRQ == 1){
                    Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ThereIsSerialAtOSRNAndInWarehouse", serialInTupleValue.Item1, serialInTupleValue.Item2, serialInTupleValue.Item3, serialInTupleValue.Item4), BoMessageTime.bmt_Medium, true);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Collects identifiers from the editable serial rows, removes repeats and passes them with
        /// the item and warehouse to the OSRN query, which supplies the quantity and the tuple used
        /// in the messages.
        /// </summary>
        private bool ValidateIfSerialIsPresentInOSRN(Form form, string itemCode, string whsCode, out int quantityOSRQ, out Tuple<string, string, string, string> outTuple) {
            GetAllDataFromForm(form, out var mnfSerialNumbers, out var intSerialNumbers, out var batchIds);
            return API.Queries.Query.PickAndPackQueries.CheckIfThereIsSerialInOSRN(
                "",
                itemCode,
                whsCode,
                mnfSerialNumbers.Distinct().ToList(),
                intSerialNumbers.Distinct().ToList(),
                batchIds.Distinct().ToList(),
                out quantityOSRQ,
                out outTuple
            );
        }

        /// <summary>
        /// Same collection as the OSRN check, but the query receives only the de-duplicated
        /// identifier lists, with no item or warehouse.
        /// </summary>
        private bool ValidateIfThereIsSerialAtOtherPick(Form form, out Tuple<string, string, string, string> outTuple) {
            GetAllDataFromForm(form, out var mnfSerialNumbers, out var intSerialNumbers, out var batchIds);
            return API.Queries.Query.PickAndPackQueries.CheckIfThereIsSerialAtPickedItemsOfPickReceipt(
                "",
                mnfSerialNumbers.Distinct().ToList(),
                intSerialNumbers.Distinct().ToList(),
                batchIds.Distinct().ToList(),
                out outTuple
            );
        }

        /// <summary>
        /// Fills three lists with non-empty identifiers from dtSerials rows whose ManSerial cell is
        /// editable. Which columns are read depends on the SriUniqFld value in OADM.
        /// </summary>
        private static void GetAllDataFromForm(Form form,
            out List<string> mnfSerialNumbers, out List<string> intSerialNumbers, out List<string> batchIds) {
            var dtSerials = form.DataSources.DataTables.Item("dtSerials");
            Grid grdSerials = form.Items.Item("grdSerials").Specific;
            mnfSerialNumbers = new List<string>();
            intSerialNumbers = new List<string>();
            batchIds = new List<string>();
            var mnfSerialValue = "";
            var intSerialValue = "";
            var batchIdValue = "";

            // If the OADM value is not a number, TryParse leaves 0, which falls to the default
            // case and collects all three columns.
            int.TryParse(Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(
                    "", "OADM", "SriUniqFld"), out int selectedItemUIDFld);
            
            // colNumber is the ManSerial column's index plus one; if no column has that UID it
            // stays 0.
            var colNumber = 0;
            for (var idx = 0; idx < grdSerials.Columns.Count; idx++) {
                if (grdSerials.Columns.Item(idx).UniqueID == "ManSerial") {
                    colNumber = idx + 1;
                    break;
                }
            }

            for(int idx = 0; idx < dtSerials.Rows.Count; idx++) {
                // The row index is offset by one like colNumber. Rows whose ManSerial cell is not
                // editable are left out, so only editable rows reach the queries.
                if (grdSerials.CommonSetting.GetCellEditable(idx + 1, colNumber)) {
                    // 2 reads only ManSerial, 3 only IntSerial, 4 only BatchId, and any other
                    // value reads all three.
                    switch (selectedItemUIDFld) {
                        case 2:
                            mnfSerialValue = dtSerials.GetValue("ManSerial", idx);
                            if (!string.IsNullOrEmpty(mnfSerialValue)) {
                                mnfSerialNumbers.Add(mnfSerialValue);
                            }
                            break;
                        case 3:
                            intSerialValue = dtSerials.GetValue("IntSerial", idx);
                            if (!string.IsNullOrEmpty(intSerialValue)) {
                                intSerialNumbers.Add(intSerialValue);
                            }
                            break;
                        case 4:
                            batchIdValue = dtSerials.GetValue("BatchId", idx);
                            if (!string.IsNullOrEmpty(batchIdValue)) {
                                batchIds.Add(batchIdValue);
                            }
                            break;
                        default:
                            mnfSerialValue = dtSerials.GetValue("ManSerial", idx);
                            if (!string.IsNullOrEmpty(mnfSerialValue)) {
                                mnfSerialNumbers.Add(mnfSerialValue);
                            }
                            intSerialValue = dtSerials.GetValue("IntSerial", idx);
                            if (!string.IsNullOrEmpty(intSerialValue)) {
                                intSerialNumbers.Add(intSerialValue);
                            }
                            batchIdValue = dtSerials.GetValue("BatchId", idx);
                            if (!string.IsNullOrEmpty(batchIdValue)) {
                                batchIds.Add(batchIdValue);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Checks all dtSerials rows, whether editable or not, and returns at the first repeated
        /// non-empty value in the column chosen by SriUniqFld. A SriUniqFld value other than 2, 3
        /// or 4 checks nothing and returns false. Example: with 2 and ManSerial values "A", "",
        /// "A", the third row returns true.
        /// </summary>
        private bool ValidateIfThereIsDuplicateInDataTable(Form form) {
            var dtSerials = form.DataSources.DataTables.Item("dtSerials");
            var mnfSerialNumbers = new List<string>();
            var intSerialNumbers = new List<string>();
            var batchIds = new List<string>();
            var mnfSerialValue = "";
            var intSerialValue = "";
            var batchIdValue = "";

            // Same OADM lookup as GetAllDataFromForm; an unparsable value gives 0 and no duplicate
            // check.
            int.TryParse(Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(
                    "", "OADM", "SriUniqFld"), out int selectedItemUIDFld);

            for (int idx = 0; idx < dtSerials.Rows.Count; idx++) {
                switch (selectedItemUIDFld) {
                    case 2:
                        mnfSerialValue = dtSerials.GetValue("ManSerial", idx);
                        // Empty values are skipped, so blank rows never count as duplicates.
                        if (string.IsNullOrEmpty(mnfSerialValue))
                            continue;
                        if (mnfSerialNumbers.Contains(mnfSerialValue))
                            return true;
                        mnfSerialNumbers.Add(mnfSerialValue);
                        break;
                    case 3:
                        intSerialValue = dtSerials.GetValue("IntSerial", idx);
                        if (string.IsNullOrEmpty(intSerialValue))
                            continue;
                        if (intSerialNumbers.Contains(intSerialValue))
                            return true;
                        intSerialNumbers.Add(intSerialValue);
                        break;
                    case 4:
                        batchIdValue = dtSerials.GetValue("BatchId", idx);
                        if (!string.IsNullOrEmpty(batchIdValue)) {
                            if (batchIds.Contains(batchIdValue))
                                return true;
                            batchIds.Add(batchIdValue);
                        }
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Compares the required line's U_PickedQty with the summed U_Quantity of its not receipted
        /// picked rows and only shows a non-error message on a mismatch. Example: three picked rows
        /// with quantities 1, 1 and 2 give U_PickedQty 3 but a sum of 4, so the message is shown.
        /// </summary>
        private void ValidateIfRequiredPickedQtyAndPickedSelectedQuantitiesAreSame(Form currentForm, API.Documents.PickReceipt.IPickReceipt pr) {
            var dtItems = currentForm.DataSources.DataTables.Item("dtPickItms");
            int lineNum = dtItems.GetValue("LineNum", _lastSelectedRows[currentForm.UniqueID]);
            if(pr.RequiredItems.FirstOrDefault(x => x.U_LineNum == lineNum).U_PickedQty != pr.PickedItems.Where(x => x.U_ReqItmLn == lineNum && x.U_Receipted != "Y").Sum(x => x.U_Quantity)) {
                Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RequiredPickedQtyIsNotEqualToSumOfPickedItemsQuantities"), BoMessageTime.bmt_Medium, false);
            }
        }

        /// <summary>
        /// After a changed cell is validated, a serial row gets default bin locations when its
        /// BinAbs parses to 0 or -1. An unparsable BinAbs also qualifies, because TryParse sets the
        /// result to 0 on failure.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent) {
            try {
                if (itemEvent.ItemChanged) {
                    var dtSerials = itemEvent.CurrentForm.DataSources.DataTables.Item("dtSerials");
                    var result = -1;
                    Int32.TryParse(dtSerials.GetValue("BinAbs", itemEvent.Row).ToString(), out result);
                    if (result == 0 || result == -1) {
                        PickReceiptHelper.SetDefaultSerialBinLocations(itemEvent.CurrentForm, itemEvent.Row);
                    }
                }
            }
            catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// Before any validate event on this form, the helper is given the chance to add a new row
        /// to the serial selector.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent) {
            try {
                PickReceiptHelper.AddNewRowToPickReceiptSerialSelector(itemEvent.CurrentForm);
            }
            catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// Limits this handler to the serial selector form type, the same value as in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) {
            try {
                return itemEvent.FormTypeEx == "DORBEFEN_PReceiptSerSel";
            }
            catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// Resizes only visible forms, using the layout loaded in the constructor.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent) {
            try {
                if (itemEvent.CurrentForm.Visible) {
                    var form = itemEvent.CurrentForm;
                    formresizer.Resize(ref form);
                }
            }
            catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// An ItemCode link cancels the default action only when OpenBom returns true; an ItemRev
        /// link always cancels it after opening item details. These two checks do not test ItemUID.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent) {
            try {
                if (itemEvent.ColUID == "ItemCode") {
                    if (PickReceiptHelper.OpenBom(itemEvent.CurrentForm, itemEvent.Row))
                        SetBubbleEvent(false);
                }
                if(itemEvent.ColUID == "ItemRev") {
                    PickReceiptHelper.OpenItemDetails(itemEvent.CurrentForm, itemEvent.Row);
                    SetBubbleEvent(false);
                }
                if (itemEvent.ItemUID == "grdSerials" && itemEvent.ColUID == "BinCode") {
                    var dtPickItms = itemEvent.CurrentForm.DataSources.DataTables.Item("dtSerials");
                    // Reads the bin code of the pressed row from dtSerials and opens that bin's
                    // master data in place of the default link.
                    FormOpener.OpenBinMasterData((string)dtPickItms.GetValue("BinCode", itemEvent.Row));
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// CFL_Bin is replaced by a custom data selector listing bins of the warehouse of the first
        /// selected items grid row; with no selection the warehouse code is empty.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent) {
            try {
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_Bin") {
                    var form = itemEvent.CurrentForm;
                    var dataSources = form.DataSources;
                    var dataTables = dataSources.DataTables;
                    var dtPickItms = dataTables.Item("dtPickItms");
                    var items = form.Items;
                    var grdItem = items.Item("grdItms");
                    var grdItms = (grdItem.Specific as Grid);
                    var gridRows = grdItms.Rows;
                    var grdSel = gridRows.SelectedRows;
                    var whsCode = "";
                    try {
                        if (grdSel != null && grdSel.Count > 0) {
                            var selectedRow = grdSel.Item(0, BoOrderType.ot_RowOrder);
                            whsCode = dtPickItms.GetValue("WhsCode", selectedRow);
                        }
                    }
                    finally {
                        // The COM wrappers are released in finally; only the plain warehouse
                        // string is used after this point.
                        Core.DI.Tools.Memory.ReleaseComObject(grdSel, gridRows, grdItms, grdItem, items, dtPickItms, dataTables, dataSources);
                    }

                    DataSelectorForm.FormUid = FormUID;
                    // The warehouse code is formatted into the BinSelector query resource.
                    DataSelectorForm.DataTable = string.Format(PickAndPackResourceManager.GetResurce("BinSelector"), whsCode);
                    DataSelectorForm.Title = "Bins";
                    DataSelectorForm.GridCaptions =
                        new string[] {
                            "AbsEntry", "BinCode"
                        };
                    // The standard choose-from-list is suppressed; the chosen bin comes back
                    // through OnDataSelectionAfter.
                    DataSelectorForm.OpenForm(itemEvent.CFL_Event.ChooseFromListUID, itemEvent, true);
                    SetBubbleEvent(false);
                    return;
                }
                // For revisions, the conditions are set from the selected line's item code and the
                // standard choose-from-list then opens as usual.
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_RevisionCode") {
                    var form = itemEvent.CurrentForm;
                    var dataSources = form.DataSources;
                    var dataTables = dataSources.DataTables;
                    var dtPickItms = dataTables.Item("dtPickItms");
                    var items = form.Items;
                    var grdItem = items.Item("grdItms");
                    var grdItms = (grdItem.Specific as Grid);
                    var gridRows = grdItms.Rows;
                    var grdSel = gridRows.SelectedRows;
                    try {
                        var itemCode = "";
                        if (grdSel != null && grdSel.Count > 0) {
                            var selectedRow = grdSel.Item(0, BoOrderType.ot_RowOrder);
                            itemCode = dtPickItms.GetValue("ItemCode", selectedRow);
                        }
                        ItemRevisionsHelper.SetRevisionChooseFromListConditions(itemEvent.CurrentForm, itemEvent.CFL_Event.ChooseFromListUID, itemCode);
                    }
                    finally {
                        Core.DI.Tools.Memory.ReleaseComObject(grdSel, gridRows, grdItms, grdItem, items, dtPickItms, dataTables, dataSources);
                    }
                }
            }
            catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// Writes the first chosen revision's code and description into dtSerials at the event row.
        /// It returns early on a null selection, an empty selection or an empty code, and each COM
        /// object is released in its own finally.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent) {
            try {
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_RevisionCode") {
                    var form = itemEvent.CurrentForm;
                    var dtRevCode = itemEvent.CFL_Event.SelectedObjects;
                    try {
                        if (dtRevCode == null)
                            return;
                        var revRows = dtRevCode.Rows;
                        try {
                            if (revRows.Count == 0)
                                return;

                            var itemRevCode = dtRevCode.GetValue("U_Code", 0).ToString();
                            if (string.IsNullOrEmpty(itemRevCode))
                                return;

                            var itemRevName = dtRevCode.GetValue("U_Description", 0).ToString();
                            var dataSources = form.DataSources;
                            var dataTables = dataSources.DataTables;
                            var dtSerials = dataTables.Item("dtSerials");
                            try {
                                dtSerials.SetValue("RevCode", itemEvent.Row, itemRevCode);
                                dtSerials.SetValue("RevName", itemEvent.Row, itemRevName);
                            }
                            finally {
                                Core.DI.Tools.Memory.ReleaseComObject(dtSerials);
                                Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                                Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                            }
                            // A change made in OK mode moves the form to update mode so the change
                            // is saved.
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        finally {
                            Core.DI.Tools.Memory.ReleaseComObject(revRows);
                        }
                    }
                    finally {
                        Core.DI.Tools.Memory.ReleaseComObject(dtRevCode);
                    }
                }
            }
            catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// Handles the bin chosen in the data selector, only for this form type and a non-empty
        /// value set. If the form can no longer be found, the result is dropped without an error.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs) {
            try {
                if (evargs.MasterFormTypeEx == "DORBEFEN_PReceiptSerSel" && evargs.Values != null) {
                    if (evargs.Values.Count == 0)
                        return;

                    Form form;
                    try {
                        form = Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID);
                    }
                    catch {
                        return;
                    }

                    try {
                        form.Select();
                        form.Freeze(true);
                        var selectedValue = evargs.Values.First();
                        // Only the first returned value is used; its AbsEntry is converted to an
                        // int and the bin code is looked up from it.
                        var selectedBinLocAbs = Convert.ToInt32(selectedValue.Value["AbsEntry"]);
                        var dtPickItms = form.DataSources.DataTables.Item("dtSerials");
                        dtPickItms.SetValue("BinAbs", evargs.Row, selectedBinLocAbs);
                        dtPickItms.SetValue("BinCode", evargs.Row, PickReceiptBinController.GetBinCode(selectedBinLocAbs));
                        // Any mode other than add becomes update mode after a bin is set.
                        if (form.Mode != BoFormMode.fm_ADD_MODE) {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    finally {
                        // Unfreezes the form even if setting the values fails.
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex) {
                throw;
            }
        }
        /// <summary>
        /// Only the "DefaultBin" choice acts, calling the helper with row -1 instead of a specific
        /// row; other choices do nothing. ResetButton always runs afterwards, so the combo returns
        /// to its fixed caption.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent) {
            try {
                var form = itemEvent.CurrentForm;
                ButtonCombo btn = form.Items.Item("btnAlloc").Specific;
                var selected = btn.Selected.Value.Trim();
                try {
                    if (selected.Equals("DefaultBin")) {
                        PickReceiptHelper.SetDefaultSerialBinLocations(itemEvent.CurrentForm, -1);
                    }
                }
                finally {
                    ResetButton(btn);
                }
            }
            catch(Exception exc) {
                throw;
            }
        }
        /// <summary>
        /// Removes every choice, then re-adds the caption and the four fixed choices. The Enabled
        /// state is read first and restored at the end, so the rebuild does not change whether the
        /// button can be used.
        /// </summary>
        private void ResetButton(ButtonCombo btn) {
            var enabled = btn.Item.Enabled;
            while (btn.ValidValues.Count != 0) {
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            btn.Caption = "Automatic Allocation";
            btn.ValidValues.Add("DefaultBin", "Default Bin Location");
            btn.ValidValues.Add("LastBin", "Last Bin Location That Received Item");
            btn.ValidValues.Add("CurrentBin", "Item's Current Bin Location");
            btn.ValidValues.Add("CurrentAndHistorical", "Item's Current And Historical Bin Locations");
            btn.ExpandType = BoExpandType.et_DescriptionOnly;
            btn.Item.Enabled = enabled;
        }
    }
}
