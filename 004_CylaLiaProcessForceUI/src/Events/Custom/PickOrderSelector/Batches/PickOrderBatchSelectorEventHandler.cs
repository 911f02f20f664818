/*
 * Handles item events for the pick-order batch selector form. Pressing a row in grdItms loads that
 * line's batches and records the row per form in _lastItemsSelectedRowids. Copy-left, copy-right,
 * auto-select, link and bin-allocation actions then use that row as the active pick line. Pressing
 * "1" in update mode writes picked quantities into the pick order held in FormDataHolder, loads it
 * onto the parent UDO form, and replaces the held document with one read back from that form. A
 * child form uid stored in udsChild keeps focus on that child whenever the selector is activated.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Batches {
    using System;
    using System.IO;
    using System.Collections.Generic;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.Translations;

    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.PickOrder;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_POrdBtchSel")]
    internal partial class PickOrderBatchSelectorEventHandler : ApplicationItemEvent {
        /// <summary>
        /// AutoSelectCaption is shared by every instance and stays empty until
        /// ReloadAutoSelectButton runs with initialize set to true.
        /// </summary>
        static PickOrderBatchSelectorEventHandler() {
            AutoSelectCaption = string.Empty;
        }

        public PickOrderBatchSelectorEventHandler() {
            // Keyed by form UID, so each open selector form keeps its own last pressed item row.
            // Entries are written only when grdItms is pressed and are not removed anywhere in
            // this class.
            _lastItemsSelectedRowids = new Dictionary<string, int>();
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo() {
            // The layout XML is located under the process working directory. It is read once per
            // handler instance and applied in OnFormResizeAfter.
            formresizer = new FormResizeInfo(string.Concat(Environment.CurrentDirectory, @"/UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorForm.xml"));
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent) {
            // Before copying to the right, the active cell of the current item row is remembered.
            // This is skipped while no item row has been pressed on this form.
            if (itemEvent.ItemUID == "btnCpyRght" && _lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID)) {
                PickOrderHelper.RememberActiveCellForBatchForPick(itemEvent.CurrentForm,
                    _lastItemsSelectedRowids[itemEvent.FormUID]);
            }
        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent) {
            // Reacts only when the combo value actually changed, so reselecting the same entry
            // does nothing.
            if (itemEvent.ItemUID == "AutoSelect" && itemEvent.ItemChanged) {
                var frm = itemEvent.CurrentForm;
                try {
                    // Freezing stops repainting while the grids are refilled, and the finally
                    // block unfreezes even if the helper throws.
                    frm.Freeze(true);
                    var btn = (ButtonCombo)frm.Items.Item("AutoSelect").Specific;
                    if (btn.Selected.Value.Trim() == "All") {
                        PickOrderHelper.AutoSelectAllgatches(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
                    }
                    // Restores the default caption and rebuilds the entry list, so the combo
                    // returns to its normal face and "All" can be chosen again.
                    ReloadAutoSelectButton(btn);
                }
                finally {
                    frm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// With initialize set to true, the button's current caption is stored as the default;
        /// otherwise that stored caption is written back. The list is then emptied by removing
        /// index 0 until the count reaches zero, and one "All" entry with a translated description
        /// is added. For example, three entries take three removals and leave exactly one entry.
        /// </summary>
        internal static void ReloadAutoSelectButton(ButtonCombo btn, bool initialize = false) {
            if (initialize) {
                AutoSelectCaption = btn.Caption;
            } else {
                btn.Caption = AutoSelectCaption;
            }

            while (btn.ValidValues.Count > 0) {
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            btn.ValidValues.Add("All", Translation.GetTranslatedMessage("DORBEFEN_PORSelectorAutoSelectAll"));
        }


        /// <summary>
        /// Swaps the arrow buttons to their pressed images and handles presses on grid rows before
        /// the default handling runs.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemUID == "btnCpyLeft") {
                ((PictureBox)(itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific)).Picture =
                    Path.Combine(Environment.CurrentDirectory, @"UI\Images\left2.bmp");
                // Removing a batch happens before the press, while selecting one with copy-right
                // happens in OnItemPressedAfter.
                if (_lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID))
                    PickOrderHelper.RemoveSelectedBatchFromPick(itemEvent.CurrentForm,
                        _lastItemsSelectedRowids[itemEvent.FormUID]);
            }
            if (itemEvent.ItemUID == "btnCpyRght") {
                ((PictureBox)(itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific)).Picture =
                    Path.Combine(Environment.CurrentDirectory, @"UI\Images\right2.bmp");
            }
            // Negative rows, such as the column header, are ignored here and in the other grid
            // branches.
            if (itemEvent.ItemUID == "grdBatches" && itemEvent.Row > -1) {
                (itemEvent.CurrentForm.Items.Item("grdBatches").Specific as Grid).Rows
                        .SelectedRows.Add(itemEvent.Row);
            }
            if (itemEvent.ItemUID == "grdBtch" && itemEvent.Row > -1) {
                (itemEvent.CurrentForm.Items.Item("grdBtch").Specific as Grid).Rows
                        .SelectedRows.Add(itemEvent.Row);
            }
            if (itemEvent.ItemUID == "grdItms" && itemEvent.Row >= 0) {
                (itemEvent.CurrentForm.Items.Item("grdItms").Specific as Grid).Rows.SelectedRows.
                     Add(itemEvent.Row);
                // The batches are loaded first and the row is recorded afterwards. Later actions
                // on this form then target this line.
                PickOrderHelper.LoadBatchesForSelectedLine(itemEvent.CurrentForm, itemEvent.Row, true);
                _lastItemsSelectedRowids[itemEvent.FormUID] = itemEvent.Row;

            }

            // Save button "1" in update mode: picked batch quantities are pushed to the pick
            // order, and the parent UDO form is refreshed from it.
            if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE) {
                PickOrderHelper.UpdatePickedQtyOnPickOrder(itemEvent.CurrentForm, UpdatePickItemsType.BatchesOnly);
                // udsFather holds the uid of the parent UDO form this selector was opened from.
                var udoKey = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsFather").ValueEx;
                var udoForm = ConnectionHolder.Application.Forms.Item(udoKey);
                // The pick order document for this selector is kept in FormDataHolder under
                // "pOrderUdo".
                IPickOrder o = FormDataHolder.GetResource(itemEvent.FormUID, "pOrderUdo");
                try {
                    udoForm.Freeze(true);
                    // Bin allocations are filled before validation, so the check sees them.
                    PickOrderHelper.FillBinLocationAllocations(o);
                    try {
                        ((PickOrder)o).ValidatePickedItemsQuantity();
                    } catch (Exception e) {
                        // A validation failure is only shown as a short warning, and the document
                        // is still loaded onto the parent form.
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    }
                    (o as UIUDOBean).LoadToForm(udoForm);
                    // A fresh document is read back from the parent form and stored, so the held
                    // resource matches what that form now shows.
                    IPickOrder f = UdoFactoryClass.CreateDocument("", ObjectTypes.PickOrder);
                    (f as UIUDOBean).LoadFromForm(udoForm);
                    FormDataHolder.SetResource(itemEvent.FormUID, "pOrderUdo", f);
                } finally {
                    udoForm.Freeze(false);
                }

                // The parent is switched from OK to update mode so the changes count as unsaved.
                // Any other mode is left as it is.
                if (udoForm.Mode == BoFormMode.fm_OK_MODE) {
                    udoForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }


            if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE) {
                // Pressing "1" while the selector is in OK mode discards the resources held for
                // this form.
                FormDataHolder.Clear(itemEvent.FormUID);
            }
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_POrdBtchSel reach these handlers.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) {
            return itemEvent.FormTypeEx == "DORBEFEN_POrdBtchSel";
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent) {
            // Restores the normal arrow images after the press.
            if (itemEvent.ItemUID == "btnCpyLeft") {
                ((PictureBox)(itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific)).Picture =
                    Path.Combine(Environment.CurrentDirectory, @"UI\Images\left.bmp");
            }
            if (itemEvent.ItemUID == "btnCpyRght") {
                ((PictureBox)(itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific)).Picture =
                    Path.Combine(Environment.CurrentDirectory, @"UI\Images\right.bmp");
                // Selects the batch for the current item line, and only once an item row has been
                // pressed on this form.
                if (_lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID))
                    PickOrderHelper.SelectBatchForPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
            }
            if (itemEvent.ItemUID == "AutoSelect" && _lastItemsSelectedRowids.ContainsKey(itemEvent.FormUID)) {
                // Pressing the button part of the AutoSelect combo runs automatic selection for
                // the current item line.
                PickOrderHelper.AutoSelectBatchForPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent) {
            // Layout is applied only to visible forms.
            if (itemEvent.CurrentForm.Visible) {
                var frm = itemEvent.CurrentForm;
                formresizer.Resize(ref frm);
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent) {
            // Because && binds tighter than ||, this matches grdBatches on any column or grdBtch
            // only on OnPor. The inner check then requires column OnPor and a non-negative row in
            // both cases.
            if (itemEvent.ItemUID == "grdBatches"
                || itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "OnPor"
                ) {
                if (itemEvent.ColUID == "OnPor" && itemEvent.Row >= 0) {
                    OpenAllocatedOnPickOrder(itemEvent.ItemUID, itemEvent.CurrentForm, itemEvent.Row);
                }
            }
        }

        /// <summary>
        /// The data table is chosen by grid: dtBinBat for grdBtch, otherwise dtBatches. A bin entry
        /// is read only from dtBinBat; for dtBatches it is -1. Item and warehouse codes come from
        /// the grdItms row last pressed on this form.
        /// </summary>
        public void OpenAllocatedOnPickOrder(string itemUid, Form form, int row) {
            bool isInBatchDataTable = itemUid== "grdBtch";
            var dataTable = isInBatchDataTable ? form.DataSources.DataTables.Item("dtBinBat") : form.DataSources.DataTables.Item("dtBatches");
            string batCode = dataTable.GetValue("Batch", row);
            int batAbs = isInBatchDataTable ? (int)dataTable.GetValue("BinAbs", row) : -1;
            var dataTableItemAllocation = form.DataSources.DataTables.Item("dtPickItms");
            Grid grid = form.Items.Item("grdItms").Specific;
            string itmCode = grid.DataTable.GetValue("ItemCode", _lastItemsSelectedRowids[form.UniqueID]);
            string whsCode = grid.DataTable.GetValue("WhsCode", _lastItemsSelectedRowids[form.UniqueID]);

            // The report form's XML path is relative here, unlike the resize XML, and the form is
            // loaded before the results are filled.
            var onPorReportForm = new Forms.Custom.PickOrderSelector.Batches.PickOrderBatchSelectorOnPorReportForm(ConnectionHolder.Application);
            onPorReportForm.SetPathToFormXML("UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorOnPorReportForm.xml");
            Form formToLoadResults = onPorReportForm.LoadForm();
            onPorReportForm.PopulateResults(formToLoadResults, itmCode, whsCode, batCode, batAbs);
        }


        /// <summary>
        /// Each link branch reads the clicked row's value, releases the DataTable reference, and
        /// calls a helper. Default link handling is stopped only when the helper returns true, so
        /// otherwise the standard link still opens.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemUID == "grdItms" && itemEvent.ColUID == "ItemCode") {
                if (PickOrderHelper.OpenBom(itemEvent.CurrentForm, itemEvent.Row)) {
                    base.SetBubbleEvent(false);
                }
            }
            if (itemEvent.ItemUID == "grdBatches" && itemEvent.ColUID == "Batch") {
                var currentForm = itemEvent.CurrentForm;
                var dataTable = currentForm.DataSources.DataTables.Item("dtBatches");
                string batCode = dataTable.GetValue("Batch", itemEvent.Row);
                // The batch code has already been copied into a string, so releasing the data
                // table here does not affect its use below.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dataTable);
                if (PickOrderHelper.OpenAdditionalBatchForm(currentForm, batCode, _lastItemsSelectedRowids[itemEvent.FormUID])) {
                    base.SetBubbleEvent(false);
                }
            }
            if (itemEvent.ItemUID == "grdBatches" && itemEvent.ColUID == "SysNum") {
                var currentForm = itemEvent.CurrentForm;
                var dataTable = currentForm.DataSources.DataTables.Item("dtBatches");
                string batCode = dataTable.GetValue("Batch", itemEvent.Row);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dataTable);
                if (PickOrderHelper.OpenSapBatchDetailForm(currentForm, batCode, _lastItemsSelectedRowids[itemEvent.FormUID])) {
                    base.SetBubbleEvent(false);
                }
            }
            if (itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "Batch") {
                var currentForm = itemEvent.CurrentForm;
                var dataTable = currentForm.DataSources.DataTables.Item("dtBinBat");
                string batCode = dataTable.GetValue("Batch", itemEvent.Row);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dataTable);
                if (PickOrderHelper.OpenAdditionalBatchForm(currentForm, batCode, _lastItemsSelectedRowids[itemEvent.FormUID])) {
                    base.SetBubbleEvent(false);
                }
            }
            if (itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "SysNum") {
                var currentForm = itemEvent.CurrentForm;
                var dataTable = currentForm.DataSources.DataTables.Item("dtBinBat");
                string batCode = dataTable.GetValue("Batch", itemEvent.Row);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dataTable);
                if (PickOrderHelper.OpenSapBatchDetailForm(currentForm, batCode, _lastItemsSelectedRowids[itemEvent.FormUID])) {
                    base.SetBubbleEvent(false);
                }
            }
            // Bin codes from the bin-batch grid open the bin master data.
            if (itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "BinCode") {
                var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("dtBinBat");
                string binCode = dataTable.GetValue("BinCode", itemEvent.Row);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dataTable);
                if (CylaLia.ProcessForce.Tools.BinAllocations.BinTools.OpenBinMasterData(binCode)) {
                    base.SetBubbleEvent(false);
                }
            }
            // The selected-batches grid follows the same pattern for batch and bin links.
            if (itemEvent.ItemUID == "grdSelBtn" && itemEvent.ColUID == "Batch") {
                var currentForm = itemEvent.CurrentForm;
                var dataTable = currentForm.DataSources.DataTables.Item("dtSelBtn");
                string batCode = dataTable.GetValue("Batch", itemEvent.Row);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dataTable);
                if (PickOrderHelper.OpenAdditionalBatchForm(currentForm, batCode, _lastItemsSelectedRowids[itemEvent.FormUID])) {
                    base.SetBubbleEvent(false);
                }
            }
            if (itemEvent.ItemUID == "grdSelBtn" && itemEvent.ColUID == "BinCode") {
                var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("dtSelBtn");
                string bincode = dataTable.GetValue("BinCode", itemEvent.Row);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dataTable);

                if (CylaLia.ProcessForce.Tools.BinAllocations.BinTools.OpenBinMasterData(bincode)) {
                    base.SetBubbleEvent(false);
                }
            }

            // The BinAlloc column in any grid opens the bin allocation form. Default handling is
            // always stopped here, whether or not the form filled.
            if (itemEvent.ColUID == "BinAlloc") {
                IPickOrder o = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "pOrderUdo");
                var f = new CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocation.PickOrderBinAllocationForm(
                    ConnectionHolder.Application);
                f.SetPathToFormXML(
                    "UI/Forms/Custom/PickOrderSelector/BinAllocation/DORBEFEN_POBinAlloc.xml");
                Form frm = f.LoadForm();
                // The child uid is stored so that OnFormActivateAfter returns focus to this
                // allocation form.
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsChild").ValueEx = frm.UniqueID;
                // The form is filled from the stored pick order for batch-managed stock. The
                // selector's uid, the pick line number for the last pressed item row, and the
                // pressed row are passed along.
                CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations.PickOrderBinController.FillBinAllocationForm(
                    frm, o, global::BinManageType.Batches, itemEvent.CurrentForm.UniqueID,
                    PickOrderHelper.GetLineNumForSelectedPickLine(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]),
                    itemEvent.Row);

                base.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// While udsChild holds a uid, activating the selector selects that child form instead and
        /// stops the event. The value is not cleared in this class.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent) {
            var childFrame = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsChild").ValueEx;
            if (!string.IsNullOrEmpty(childFrame)) {
                ConnectionHolder.Application.Forms.Item(childFrame).Select();
                base.SetBubbleEvent(false);
            }
        }

    }
}
