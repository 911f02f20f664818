/*
 * Handles the item events of the pick receipt serial selector form (type DORBEFEN_PReceiptSerSel).
 * Pressing a line in grdItms saves the serials of the previously pressed line and loads those of
 * the new one, and the last pressed row is remembered per form UID in _lastSelectedRows. Pressing
 * button 1 in update mode checks the dtSerials rows for duplicates, for use on other pick receipts
 * and against OSRN. If no blocking error is found, it writes the serials back, recomputes picked
 * quantities and bin allocations on the pick receipt object held in FormDataHolder, and loads that
 * object into the parent form named by udsFather. Bin choice goes through a data selector whose
 * result is written into dtSerials, and the btnAlloc combo fills default bin locations. Which
 * serial columns the checks compare depends on the SriUniqFld value, which is read from OADM on
 * every check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Databinding;
using CylaLia.ProcessForce.API.Resources.PickAndPack;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.ProductionOrders;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.Cartons;
using CylaLia.ProcessForce.UI.Tools.ViewController;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Serials
{
    [EnableEvent("DORBEFEN_PReceiptSerSel")]
    partial class PickReceiptSerialSelectorEventHandler : ApplicationItemEvent
    {
        public PickReceiptSerialSelectorEventHandler():base()
        {
            // One entry per open form UID, holding the grdItms row whose serials are currently
            // shown. A missing key means no line has been pressed on that form yet.
            _lastSelectedRows = new Dictionary<string, int>();
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            // The layout is read from the form XML relative to Environment.CurrentDirectory, so
            // resizing depends on that file being found under the process working directory.
            formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + @"/UI/Forms/Custom/PickReceiptSelectors/Serials/DORBEFEN_PickReceiptSerialSelectorForm.xml");
        }
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only presses on a data row (Row 0 or more) switch lines.
            if (itemEvent.ItemUID == "grdItms" && itemEvent.Row >= 0 )
            {
                // The serials on screen belong to the previously pressed row, so they are saved to
                // it before the new row's serials replace them. Pressing the same row again skips
                // the save and only reloads that row.
                if(_lastSelectedRows.ContainsKey(itemEvent.FormUID) && _lastSelectedRows[itemEvent.FormUID] != itemEvent.Row)
                {
                    PickReceiptHelper.SaveSerialsForSelectedRow(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]);   
                }
                ((Grid)itemEvent.CurrentForm.Items.Item("grdItms").Specific).Rows.SelectedRows.Add(itemEvent.Row);
                PickReceiptHelper.LoadSerialsForSelectedLine(itemEvent.CurrentForm, itemEvent.Row);
                // Recorded after loading, so the next line press or the OK press knows which row
                // the shown serials belong to.
                _lastSelectedRows[itemEvent.FormUID] = itemEvent.Row;
            }
            if(itemEvent.ItemUID == "btnGenSer")
            {
                PickReceiptHelper.GenerateSerialNumbers(itemEvent.CurrentForm);
            }
            // This is the commit path. It validates, saves the serials, recomputes the pick
            // receipt and pushes it into the parent form.
            if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE && itemEvent.ItemUID == "1")
            {
                // udsFather holds the UID of the form that opened this selector, and that form
                // receives the recomputed pick receipt.
                string parentFormUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsFather").Value;
                var parentForm = Core.Connection.ConnectionHolder.Application.Forms.Item(parentFormUID);
                bool validationSuccess = false;
                try
                {
                    // The parent form is frozen while many lines are changed. The finally block
                    // always unfreezes it, also on the early return below.
                    parentForm.Freeze(true);
                    // Without a pressed line in grdItms, the selected grid row (or the first row) is
                    // loaded and used.
                    if (!_lastSelectedRows.ContainsKey(itemEvent.FormUID))
                    {
                        var grdSelRows = (itemEvent.CurrentForm.Items.Item("grdItms").Specific as Grid).Rows.SelectedRows;
                        _lastSelectedRows[itemEvent.FormUID] = grdSelRows.Count > 0 ? grdSelRows.Item(0, BoOrderType.ot_RowOrder) : 0;
                        PickReceiptHelper.LoadSerialsForSelectedLine(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]);
                    }
                    // ValidationsForLines returns true when it found a blocking error. So a true
                    // validationSuccess cancels the press through SetBubbleEvent(false) and skips
                    // all saving.
                    validationSuccess = ValidationsForLines(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]);
                    if (validationSuccess)
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                    // Serials are saved only after the checks pass, so a rejected press writes
                    // nothing back.
                    PickReceiptHelper.SaveSerialsForSelectedRow(itemEvent.CurrentForm, _lastSelectedRows[itemEvent.FormUID]);

                    // The pick receipt object was stored in FormDataHolder under this form's UID
                    // with the key pOrderUdo, and its pOrderUdo member is read dynamically.
                    CylaLia.ProcessForce.API.Documents.PickReceipt.IPickReceipt pickReceipt = (FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "pOrderUdo") as dynamic).pOrderUdo;

                    // Only filled required rows whose item manage type is "S" are recounted. All
                    // other rows keep their U_PickedQty.
                    var reqIts = pickReceipt.RequiredItems.Where(ri => ((PickReceiptRequiredItems)ri).IsRowFilled() == true && CylaLia.Core.DI.Tools.ItemUtils.GetItemManageType(string.Empty, ri.U_ItemCode) == "S");
                    foreach (var requiredItem in reqIts)
                    {
                        requiredItem.U_PickedQty = pickReceipt.PickedItems.Where(pi => ((PickReceiptPickedItems)pi).IsRowFilled() == true &&
                        pi.U_ReqItmLn == requiredItem.U_LineNum).Count();
                    }
                    for (int i = 0; i < pickReceipt.RequiredItems.Count; i++)
                    {
                        // SetBinAllocations works on the current line, so each required line is
                        // made current before the call.
                        pickReceipt.RequiredItems.SetCurrentLine(i);
                        (pickReceipt.RequiredItems as PickReceiptRequiredItems).SetBinAllocations();
                    }
                    (pickReceipt as UIUDOBean).LoadToForm(parentForm);
                    // Runs after LoadToForm, so a quantity mismatch only warns and does not stop
                    // the update.
                    ValidateIfRequiredPickedQtyAndPickedSelectedQuantitiesAreSame(itemEvent.CurrentForm, pickReceipt);
                }
                finally
                {
                    parentForm.Freeze(false);
                    // After the normal path, or after an exception, a parent form in OK mode is
                    // put into update mode so the changed pick receipt has to be saved there. A
                    // cancelled press leaves its mode alone.
                    if (!validationSuccess)
                    {
                        if (parentForm.Mode == BoFormMode.fm_OK_MODE)
                            parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE && itemEvent.ItemUID == "1")
            {
                // In OK mode, button 1 drops every resource held in FormDataHolder for this form
                // UID, including the pick receipt object.
                FormDataHolder.Clear(itemEvent.CurrentForm.UniqueID);
            }
            if (itemEvent.ItemUID == "btnClAlloc")
            {
                PickReceiptHelper.ClearSerialBinLocations(itemEvent.CurrentForm);
            }
        }
        /// <summary>
        /// Returns true only for blocking problems, checked in this order: duplicates, use on
        /// another pick, then OSRN. Warnings are shown but return false.
        /// </summary>
        private bool ValidationsForLines(Form form, int selectedItem)
        {       
            // Duplicates are shown as an error (last argument true) and stop the remaining checks.
            if (ValidateIfThereIsDuplicateInDataTable(form))
            {
                Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_ThereIsSerialDuplicateInTheForm"), BoMessageTime.bmt_Medium, true);
                return true;
            }

            Tuple<string, string, string, string> tupleOut;
            // A serial already on another pick receipt only gives a warning, and the checks go on.
            // The four tuple values fill the message placeholders.
            if (ValidateIfThereIsSerialAtOtherPick(form, out tupleOut))
            {                
                Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_ThereIsSerialAtOtherPick", tupleOut.Item1, tupleOut.Item2, tupleOut.Item3, tupleOut.Item4), BoMessageTime.bmt_Medium, false);
            }
            // Item and warehouse come from the pick items row whose serials are on screen, passed
            // in as selectedItem.
            string itemCode = form.DataSources.DataTables.Item("dtPickItms").GetValue("ItemCode", selectedItem);
            string whsCode = form.DataSources.DataTables.Item("dtPickItms").GetValue("WhsCode", selectedItem);
            int quantityOSRQ = 0;
            if(ValidateIfSerialIsPresentInOSRN(form, itemCode, whsCode, out quantityOSRQ, out tupleOut))
            {
                // A quantityOSRQ of 0 (serial known but not in the warehouse) only warns. A value
                // of 1 is a blocking error. Any other value passes without a message.
                if(quantityOSRQ == 0)
                {
                    Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_ThereIsSerialAtOSRNButNotInWarehouse", tupleOut.Item1, tupleOut.Item2, tupleOut.Item3, tupleOut.Item4), BoMessageTime.bmt_Medium, false);
                }
                else if(quantityOSRQ == 1)
                {
                    Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_ThereIsSerialAtOSRNAndInWarehouse", tupleOut.Item1, tupleOut.Item2, tupleOut.Item3, tupleOut.Item4), BoMessageTime.bmt_Medium, true);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects the serial values of the editable rows, removes repeats, and returns the OSRN
        /// query result for this item and warehouse together with the quantity and message values
        /// it found.
        /// </summary>
        private bool ValidateIfSerialIsPresentInOSRN(Form form, string itemCode, string whsCode, out int quantityOSRQ, out Tuple<string,string,string,string> outTuple)
        {
            List<string> mnfsn, intSerNum, batches;
            GetAllDataFromForm(form, out mnfsn, out intSerNum, out batches);
            return Query.PickAndPackQueries.CheckIfThereIsSerialInOSRN(string.Empty, itemCode, whsCode,
                mnfsn.Distinct().ToList(),
                intSerNum.Distinct().ToList(),
                batches.Distinct().ToList(),                
                out quantityOSRQ,
                out outTuple);
        }

        /// <summary>
        /// Uses the same collection, but the query looks for the values among the picked items of
        /// pick receipts and does not filter by item or warehouse.
        /// </summary>
        private bool ValidateIfThereIsSerialAtOtherPick(Form form, out Tuple<string,string,string,string> outTuple)
        {
            List<string> mnfSerialNumbers, intSerialNumbers, batchIds;
            GetAllDataFromForm(form, out mnfSerialNumbers, out intSerialNumbers, out batchIds);

            return Query.PickAndPackQueries.CheckIfThereIsSerialAtPickedItemsOfPickReceipt(string.Empty,
                mnfSerialNumbers.Distinct().ToList(),
                intSerialNumbers.Distinct().ToList(),
                batchIds.Distinct().ToList(),                
                out outTuple);
        }

        /// <summary>
        /// Fills three lists (manufacturer serials, internal serials, batch IDs) from dtSerials. It
        /// uses grdSerials only to decide which rows count.
        /// </summary>
        private static void GetAllDataFromForm(Form form, out List<string> mnfSerialNumbers, out List<string> intSerialNumbers, out List<string> batchIds)
        {
            var dt = form.DataSources.DataTables.Item("dtSerials");
            var grd = (Grid)form.Items.Item("grdSerials").Specific;
            mnfSerialNumbers = new List<string>();
            intSerialNumbers = new List<string>();
            batchIds = new List<string>();
            string mns, iss, bat;
            int logicType = 0;
            // The SriUniqFld setting from OADM selects which serial columns are read. Text that
            // cannot be parsed leaves logicType at 0.
            int.TryParse(Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "OADM", "SriUniqFld"), out logicType);
            int manufacturerSerialNumberColumnIndex = 0;
            // Grid CommonSetting uses 1-based row and column indexes, hence the i + 1 here and in
            // the loop below. If no ManSerial column exists, the index stays 0.
            for (int i = 0; i < grd.Columns.Count; i++)

            {
                if (grd.Columns.Item(i).UniqueID == "ManSerial")
                {
                    manufacturerSerialNumberColumnIndex = i + 1;
                    break;
                }
            }
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Rows whose ManSerial cell is not editable are skipped, so only rows still
                // editable on the grid are sent to the queries.
                if (grd.CommonSetting.GetCellEditable(i + 1, manufacturerSerialNumberColumnIndex) == false)
                    continue;
                // SNInactive reads only ManSerial, MSNInactive only IntSerial and BothInactive
                // only BatchId. Default, SNActive and any other value read all three. Empty values
                // never enter the lists.
                switch (logicType)
                {
                    case (int)SerialNumberLogicTypes.SNInactive:
                        mns = dt.GetValue("ManSerial", i);
                        if (!string.IsNullOrEmpty(mns))
                            mnfSerialNumbers.Add(mns);
                        break;
                    case (int)SerialNumberLogicTypes.MSNInactive:
                        iss = dt.GetValue("IntSerial", i);
                        if (!string.IsNullOrEmpty(iss))
                            intSerialNumbers.Add(iss);
                        break;
                    case (int)SerialNumberLogicTypes.BothInactive:
                        bat = dt.GetValue("BatchId", i);
                        if (!string.IsNullOrEmpty(bat))
                            batchIds.Add(bat);
                        break;
                    case (int)SerialNumberLogicTypes.Default:
                    case (int)SerialNumberLogicTypes.SNActive:
                    default:
                        mns = dt.GetValue("ManSerial", i);
                        if (!string.IsNullOrEmpty(mns))
                            mnfSerialNumbers.Add(mns);
                        iss = dt.GetValue("IntSerial", i);
                        if (!string.IsNullOrEmpty(iss))
                            intSerialNumbers.Add(iss);
                        bat = dt.GetValue("BatchId", i);
                        if (!string.IsNullOrEmpty(bat))
                            batchIds.Add(bat);
                        break;
                }
            }
        }

        /// <summary>
        /// Unlike GetAllDataFromForm, this checks every row of dtSerials, editable or not. Each
        /// value is compared only with values from the same column.
        /// </summary>
        private bool ValidateIfThereIsDuplicateInDataTable(Form form)
        {
            var dt = form.DataSources.DataTables.Item("dtSerials");
            List<string> mnfSerialNumbers = new List<string>();
            List<string> intSerialNumbers = new List<string>();
            List<string> batchIds = new List<string>();           
            string mns, iss, bat;
            int logicType = 0;
            int.TryParse(Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "OADM", "SriUniqFld"), out logicType);
            // Returns at the first repeat. For example, with the all-columns logic, IntSerial
            // values "A", "B", "A" return true on the third row. The same text in ManSerial on one
            // row and IntSerial on another is not a duplicate.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                switch (logicType)
                {
                    case (int)SerialNumberLogicTypes.SNInactive:
                        mns = dt.GetValue("ManSerial", i);
                        if (!string.IsNullOrEmpty(mns)) {
                            if (mnfSerialNumbers.Contains(mns))
                                return true;
                            else
                                mnfSerialNumbers.Add(mns);
                        }
                        break;
                    case (int)SerialNumberLogicTypes.MSNInactive:
                        iss = dt.GetValue("IntSerial", i);
                        if (!string.IsNullOrEmpty(iss)) {
                            if (intSerialNumbers.Contains(iss))
                                return true;
                            else
                                intSerialNumbers.Add(iss);
                        }
                        break;
                    case (int)SerialNumberLogicTypes.BothInactive:
                        bat = dt.GetValue("BatchId", i);
                        if (!string.IsNullOrEmpty(bat)) {
                            if (batchIds.Contains(bat))
                                return true;
                            else
                                batchIds.Add(bat);
                        }
                        break;
                    case (int)SerialNumberLogicTypes.Default:
                    case (int)SerialNumberLogicTypes.SNActive:
                    default:
                        mns = dt.GetValue("ManSerial", i);
                        if (!string.IsNullOrEmpty(mns)) {
                            if (mnfSerialNumbers.Contains(mns))
                                return true;
                            else
                                mnfSerialNumbers.Add(mns);
                        }
                        iss = dt.GetValue("IntSerial", i);
                        if (!string.IsNullOrEmpty(iss)) {
                            if (intSerialNumbers.Contains(iss))
                                return true;
                            else
                                intSerialNumbers.Add(iss);
                        }
                        bat = dt.GetValue("BatchId", i);
                        if (!string.IsNullOrEmpty(bat)) {
                            if (batchIds.Contains(bat))
                                return true;
                            else
                                batchIds.Add(bat);
                        }
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Warns when the recomputed U_PickedQty of the shown required line differs from the sum of
        /// U_Quantity over the picked rows linked to it.
        /// </summary>
        private void ValidateIfRequiredPickedQtyAndPickedSelectedQuantitiesAreSame(Form currentForm, CylaLia.ProcessForce.API.Documents.PickReceipt.IPickReceipt pr)
        {
            var dt = currentForm.DataSources.DataTables.Item("dtPickItms");           
            // Relies on the row remembered for this form, so it must run after that key has been
            // set.
            int lineNum = dt.GetValue("LineNum", _lastSelectedRows[currentForm.UniqueID]);
            // Expects a required line with this line number. The sum does not filter on
            // IsRowFilled. For example, U_PickedQty 3 against picked quantities 1, 1 and 2 (sum 4)
            // gives the warning.
            if (pr.RequiredItems.FirstOrDefault(x => x.U_LineNum == lineNum).U_PickedQty !=
                pr.PickedItems.Where(x => x.U_ReqItmLn == lineNum).Sum(x => x.U_Quantity))
                Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_RequiredPickedQtyIsNotEqualToSumOfPickedItemsQuantities"), BoMessageTime.bmt_Medium, false);
        }
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if(itemEvent.ItemChanged)
            {
                DataTable dt = itemEvent.CurrentForm.DataSources.DataTables.Item("dtSerials");
                Int32 val = -1;
                // TryParse sets val to 0 when parsing fails, so an empty or unparseable BinAbs is
                // handled like 0 or -1, meaning no bin.
                Int32.TryParse(dt.GetValue("BinAbs", itemEvent.Row).ToString(), out val);
                if (val == 0 || val == -1)
                {
                    // Fills the default bin only for the edited row, and only while it has no bin
                    // yet.
                    itemEvent.CurrentForm.SetDefaultSerialBinLocations(itemEvent.Row);
                }
            }
        }
        public override void OnValidateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Runs before every validate event on this form, whatever item is being validated.
            itemEvent.CurrentForm.AddNewRowToPickReceiptSerialSelector();
        }
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // This handler takes only events from forms of type DORBEFEN_PReceiptSerSel.
            return itemEvent.FormTypeEx == "DORBEFEN_PReceiptSerSel";
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CurrentForm.Visible)
            {
                // Resize takes the form by ref, so it is first copied into a local variable.
                var quickBlinkForm = itemEvent.CurrentForm;
                formresizer.Resize(ref quickBlinkForm);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "ItemCode")
            {
                // OpenBom's result decides whether the default link action is cancelled.
                bool isBomModeScroll = PickReceiptHelper.OpenBom(itemEvent.CurrentForm, itemEvent.Row);
                if (isBomModeScroll)
                {
                    SetBubbleEvent(false);
                }
            }
            if (itemEvent.ColUID == "ItemRev")
            {
                PickReceiptHelper.OpenItemDetails(itemEvent.CurrentForm, itemEvent.Row);
                // The default link action for ItemRev is always cancelled after the details open.
                SetBubbleEvent(false);
            }
            if (itemEvent.ItemUID == "grdSerials" && itemEvent.ColUID == "BinCode")
            {
                DataTable dt = itemEvent.CurrentForm.DataSources.DataTables.Item("dtSerials");
                // The bin master data opens for the BinCode of the pressed serial row, replacing
                // the default link action.
                FormOpener.OpenBinMasterData(dt.GetValue("BinCode", itemEvent.Row));
                SetBubbleEvent(false);
            }
        }
       
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The standard CFL_Bin list is replaced by the data selector, and the standard list is
            // cancelled.
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_Bin")
            {
                var ptDT = itemEvent.CurrentForm.DataSources.DataTables.Item("dtPickItms");
                var grd = (Grid)itemEvent.CurrentForm.Items.Item("grdItms").Specific;
                string whsCode = "";
                // Bins are limited to the warehouse of the first selected grdItms row. With no
                // selected row, whsCode stays empty and is formatted into the BinSelector query as
                // an empty string.
                if (grd.Rows.SelectedRows != null && grd.Rows.SelectedRows.Count > 0)
                {
                    int row = grd.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder);
                    whsCode = ptDT.GetValue("WhsCode", row);
                }
                DataSelectorForm.FormUid = FormUID;
                DataSelectorForm.DataTable = string.Format(PickAndPackResourceManager.GetResurce("BinSelector"), whsCode);
                DataSelectorForm.Title = "Bins";
                // OnDataSelectionAfter later reads the chosen bin through the AbsEntry key.
                DataSelectorForm.GridCaptions = new string[] { "AbsEntry", "BinCode" };
                DataSelectorForm.OpenForm(itemEvent.CFL_Event.ChooseFromListUID, itemEvent, true);
                SetBubbleEvent(false);
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs.MasterFormTypeEx == "DORBEFEN_PReceiptSerSel")
            {
                if (evargs.Values != null)
                {
                    // A null or empty selection leaves the serial row unchanged.
                    if (evargs.Values.Count == 0)
                        return;
                    Form form;
                    try
                    {
                        // If no form with FormUID exists any more, the lookup throws and the
                        // selection is dropped without a message.
                        form = Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID);
                    }
                    catch
                    {
                        return;
                    }
                    try
                    {
                        form.Select();
                        form.Freeze(true);

                        // Only the first selected value is used. BinAbs and BinCode are written to
                        // the serial row the selector was opened for (evargs.Row).
                        int absEntry = Convert.ToInt32(evargs.Values.First().Value["AbsEntry"]);
                        var ptDT = form.DataSources.DataTables.Item("dtSerials");
                        ptDT.SetValue("BinAbs", evargs.Row, absEntry);
                        ptDT.SetValue("BinCode", evargs.Row, PickReceiptBinController.GetBinCode(absEntry));
                        // Moving out of OK mode marks the bin change for saving. Add mode is kept
                        // as it is.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            var btn = (ButtonCombo)form.Items.Item("btnAlloc").Specific;
            // Reads the chosen entry of the btnAlloc combo, trimmed, and compares it with the keys
            // that ResetButton adds.
            string result = btn.Selected.Value.Trim();
            try
            {
                // Only DefaultBin acts here, passing -1 instead of a row index. The other entries
                // do nothing in this handler.
                if (result.Equals("DefaultBin"))
                {
                    itemEvent.CurrentForm.SetDefaultSerialBinLocations(-1);
                    return;
                }
            }
            finally
            {
                // Runs even after the early return, so the combo is rebuilt after every selection.
                ResetButton(btn);
            }
        }

        /// <summary>
        /// Rebuilds the btnAlloc combo with its fixed caption and four entries, keeping the enabled
        /// state it had before.
        /// </summary>
        private void ResetButton(ButtonCombo btn)
        {
            bool enabled = btn.Item.Enabled;
            // Removing index 0 until the count reaches 0 clears every entry, whatever the number.
            while (btn.ValidValues.Count != 0)
            {
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            btn.Caption = "Automatic Allocation";
            btn.ValidValues.Add("DefaultBin", "Default Bin Location");
            btn.ValidValues.Add("LastBin", "Last Bin Location That Received Item");
            btn.ValidValues.Add("CurrentBin", "Item's Current Bin Location");
            btn.ValidValues.Add("CurrentAndHistorical", "Item's Current And Historical Bin Locations");
            btn.ExpandType = BoExpandType.et_DescriptionOnly;
            // The enabled state saved at the start is put back after the entries are rebuilt.
            btn.Item.Enabled = enabled;
        }
    }
}
