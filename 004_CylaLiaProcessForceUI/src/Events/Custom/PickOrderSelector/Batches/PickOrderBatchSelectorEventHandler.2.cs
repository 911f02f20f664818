/*
 * Handles the item events of the pick order batch selector form. Pressing a row in the items grid
 * loads that line's batches and records the row for the form. The copy buttons, the auto-select
 * combo, link arrows and double-clicks then act on the recorded row through PickOrderHelper.
 * Pressing OK in update mode writes the picked batch quantities and bin allocations into the pick
 * order kept in FormDataHolder, loads it onto the parent form named in udsFather and reads it back
 * from there. A bin allocation child form opened from a link is recorded in udsChild and brought
 * to the front whenever the selector is activated.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocation;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.ProcessForce.Models.Documents;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Models.Lines;
using CylaLia.ProcessForce.Tools.BinAllocations;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.Batches;
using CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Batches;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Batches
{
    /// <summary>
    /// Registers the handler for the selector's form type. HandleEvent repeats the same check and
    /// returns false for events from any other form type.
    /// </summary>
    [EnableEvent("DORBEFEN_POrdBtchSel")]
    class PickOrderBatchSelectorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Static, so it is shared by every instance and every open selector. It holds the caption
        /// captured when ReloadAutoSelectButton is called with initialize true, and it stays empty
        /// until that call.
        /// </summary>
        private static string AutoSelectCaption = string.Empty;
        /// <summary>
        /// Maps a form UID to the row index last pressed in that form's grdItms grid. Only the
        /// grdItms branch of OnItemPressedBefore writes it. The other handlers read it with the
        /// indexer, so an item row must have been pressed first; otherwise the lookup throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<string, int> _lastItemsSelectedRowids;

        public PickOrderBatchSelectorEventHandler()
        {
            _lastItemsSelectedRowids = new Dictionary<string, int>();
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            // The layout is read from the selector's own XML definition, resolved against
            // Environment.CurrentDirectory, so it depends on the process working directory.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "/UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorForm.xml");
        }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs before the right copy button's press, so the active batch cell is remembered
            // before SelectBatchForPick runs in OnItemPressedAfter.
            if (itemEvent.ItemUID == "btnCpyRght")
            {
                PickOrderHelper.RememberActiveCellForBatchForPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
            }
        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Acts only when a value was actually chosen from the AutoSelect combo's list.
            if (itemEvent.ItemUID == "AutoSelect" && itemEvent.ItemChanged)
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // Freezing suppresses redraws while the grids are refilled. The finally block
                    // unfreezes the form even if the helper throws, so it is never left frozen.
                    form.Freeze(true);
                    ButtonCombo btn = form.Items.Item("AutoSelect").Specific;
                    // The only value in the list is the "All" added by ReloadAutoSelectButton, so
                    // any other value selects nothing.
                    if (btn.Selected.Value.Trim() == "All")
                    {
                        PickOrderHelper.AutoSelectAllgatches(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
                    }
                    // Rebuilds the list and writes back the saved caption after every selection,
                    // whether or not "All" was chosen.
                    ReloadAutoSelectButton(btn);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        internal static void ReloadAutoSelectButton(ButtonCombo btn, bool initialize = false)
        {
            // With initialize true, the current caption becomes the one to keep. Without it, the
            // saved caption replaces the button's current caption.
            if (initialize)
            {
                AutoSelectCaption = btn.Caption;
            }
            else
            {
                btn.Caption = AutoSelectCaption;
            }

            // Removing index 0 until Count reaches zero clears a list of any length, so repeated
            // reloads never pile up duplicate "All" entries.
            while (btn.ValidValues.Count != 0)
            {
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            // The key stays the literal "All" that OnComboSelectAfter compares against; only the
            // description is translated.
            btn.ValidValues.Add("All", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PORSelectorAutoSelectAll"));
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnCpyLeft")
            {
                (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\left2.bmp");
                // Removal runs in the before event while the pressed picture is shown;
                // OnItemPressedAfter restores left.bmp.
                PickOrderHelper.RemoveSelectedBatchFromPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
            }
            // The right copy button only swaps its picture here; the actual selection happens in
            // OnItemPressedAfter.
            if (itemEvent.ItemUID == "btnCpyRght")
            {
                (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\right2.bmp");
            }
            // Adds the pressed row to the grid's selection. Presses that report a row below 0 are
            // skipped.
            if (itemEvent.ItemUID == "grdBatches" && itemEvent.Row > -1)
            {
                (itemEvent.CurrentForm.Items.Item("grdBatches").Specific as SAPbouiCOM.Grid).Rows.SelectedRows.Add(itemEvent.Row);
            }
            if (itemEvent.ItemUID == "grdBtch" && itemEvent.Row > -1)
            {
                (itemEvent.CurrentForm.Items.Item("grdBtch").Specific as SAPbouiCOM.Grid).Rows.SelectedRows.Add(itemEvent.Row);
            }
            // Pressing an item row loads its batches and records the row for this form. Every
            // later copy, auto-select, link and report action reads that recorded row.
            if (itemEvent.ItemUID == "grdItms" && itemEvent.Row >= 0)
            {
                (itemEvent.CurrentForm.Items.Item("grdItms").Specific as SAPbouiCOM.Grid).Rows.SelectedRows.Add(itemEvent.Row);
                PickOrderHelper.LoadBatchesForSelectedLine(itemEvent.CurrentForm, itemEvent.Row, true);
                _lastItemsSelectedRowids[itemEvent.FormUID] = itemEvent.Row;
            }
            if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
            {

                // Copies the picked quantities into the pick order, limited to batches.
                PickOrderHelper.UpdatePickedQtyOnPickOrder(itemEvent.CurrentForm, UpdatePickItemsType.BatchesOnly);
                // udsFather holds the UID of the parent form. Forms.Item needs that form to still
                // be open.
                string father = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsFather").ValueEx;

                var frm = ConnectionHolder.Application.Forms.Item(father);

                // The pick order object stored for this selector under the key pOrderUdo.
                IPickOrder PickOrder = FormDataHolder.GetResource(itemEvent.FormUID, "pOrderUdo");
                try
                {
                    // The parent form is frozen while the pick order is loaded onto it. The
                    // finally block unfreezes it even when loading fails.
                    frm.Freeze(true);
                    PickOrderHelper.FillBinLocationAllocations(PickOrder);
                    // A validation failure only raises a short warning on the status bar. The
                    // exception is not rethrown, so the quantities are still loaded onto the
                    // parent form.
                    try
                    {
                        (PickOrder as CylaLia.ProcessForce.API.Documents.PickOrder.PickOrder).ValidatePickedItemsQuantity();
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    }
                    (PickOrder as UIUDOBean).LoadToForm(frm);
                    // After loading, a fresh pick order is read back from the parent form and
                    // replaces the stored resource. Later actions in this selector therefore work
                    // on what the parent form now shows.
                    IPickOrder pOrder = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.POrder);
                    (pOrder as UIUDOBean).LoadFromForm(frm);

                    FormDataHolder.SetResource(itemEvent.FormUID, "pOrderUdo", pOrder);
                }
                finally
                {
                    frm.Freeze(false);
                }
                // Moving the parent from OK to update mode marks it as changed, so its own OK
                // button saves the new picks.
                if (frm.Mode == BoFormMode.fm_OK_MODE)
                {
                    frm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            // In OK mode, the FormDataHolder entries kept for this form UID are cleared.
            if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
            {
                FormDataHolder.Clear(itemEvent.FormUID);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_POrdBtchSel";
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnCpyLeft")
            {
                (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\left.bmp");
            }
            if (itemEvent.ItemUID == "btnCpyRght")
            {
                (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\right.bmp");
                // Selection runs after the press, using the cell remembered in OnClickBefore and
                // the recorded item row.
                PickOrderHelper.SelectBatchForPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
            }
            if (itemEvent.ItemUID == "AutoSelect")
            {
                // Pressing the AutoSelect button itself, rather than choosing from its list,
                // auto-selects batches for the recorded item row.
                PickOrderHelper.AutoSelectBatchForPick(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]);
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizing is skipped while the form is hidden.
            if (itemEvent.CurrentForm.Visible)
            {
                var f = itemEvent.CurrentForm;
                formresizer.Resize(ref f);
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Because && binds tighter than ||, this passes any column of grdBatches but only the
            // OnPor column of grdBtch. The inner check then limits both grids to OnPor on a row of
            // 0 or more.
            if (itemEvent.ItemUID == "grdBatches" || itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "OnPor")
            {
                if (itemEvent.ColUID == "OnPor" && itemEvent.Row >= 0)
                {
                    OpenAllocatedOnPickOrder(itemEvent.ItemUID, itemEvent.CurrentForm, itemEvent.Row);

                }
            }
        }

        public void OpenAllocatedOnPickOrder(string itemUid, Form form, int row)
        {
            // grdBtch is backed by dtBinBat; every other UID reads dtBatches.
            DataTable tbl = itemUid == "grdBtch" ? form.DataSources.DataTables.Item("dtBinBat") : form.DataSources.DataTables.Item("dtBatches");
            string batchNum = tbl.GetValue("Batch", row);
            // For rows from dtBatches no bin value is read, and -1 is passed to the report.
            int binAbs = -1;
            if (itemUid == "grdBtch")
            {
                binAbs = tbl.GetValue("BinAbs", row);
            }
            DataTable dtBatches = form.DataSources.DataTables.Item("dtPickItms");

            // Item and warehouse come from the item row recorded for this form, not from the
            // double-clicked batch row.
            string itemCode = (form.Items.Item("grdItms").Specific as Grid).DataTable.GetValue("ItemCode", _lastItemsSelectedRowids[form.UniqueID]);
            string whsCode = (form.Items.Item("grdItms").Specific as Grid).DataTable.GetValue("WhsCode", _lastItemsSelectedRowids[form.UniqueID]);

            PickOrderBatchSelectorOnPorReportForm reportForm = new PickOrderBatchSelectorOnPorReportForm(ConnectionHolder.Application);
            reportForm.SetPathToFormXML("UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorOnPorReportForm.xml");
            var form1 = reportForm.LoadForm();
            reportForm.PopulateResults(form1, itemCode, whsCode, batchNum, binAbs);
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Default link handling is cancelled only when OpenBom reports success for the row.
            if (itemEvent.ItemUID == "grdItms" && itemEvent.ColUID == "ItemCode" && PickOrderHelper.OpenBom(itemEvent.CurrentForm, itemEvent.Row))
            {
                SetBubbleEvent(false);
            }
            if (itemEvent.ItemUID == "grdBatches" && itemEvent.ColUID == "Batch")
            {
                var frm = itemEvent.CurrentForm;
                var dtBatches = frm.DataSources.DataTables.Item("dtBatches");
                // The batch number is copied out before the data table's COM reference is
                // released, and that reference is not used again.
                string batchNum = dtBatches.GetValue("Batch", itemEvent.Row); ;
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dtBatches);
                if (PickOrderHelper.OpenAdditionalBatchForm(frm, batchNum, _lastItemsSelectedRowids[itemEvent.FormUID]))
                {
                    SetBubbleEvent(false);
                }
            }
            // The SysNum link also reads the Batch column and passes the batch number to
            // OpenSapBatchDetailForm.
            if (itemEvent.ItemUID == "grdBatches" && itemEvent.ColUID == "SysNum")
            {
                var frm = itemEvent.CurrentForm;
                var dtBatches = frm.DataSources.DataTables.Item("dtBatches");
                string batchNum = dtBatches.GetValue("Batch", itemEvent.Row); ;
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dtBatches);
                if (PickOrderHelper.OpenSapBatchDetailForm(frm, batchNum, _lastItemsSelectedRowids[itemEvent.FormUID]))
                {
                    SetBubbleEvent(false);
                }
            }
            // The same two links on the bin grid read their values from dtBinBat instead.
            if (itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "Batch")
            {
                var frm = itemEvent.CurrentForm;
                var dtBatches = frm.DataSources.DataTables.Item("dtBinBat");
                string batchNum = dtBatches.GetValue("Batch", itemEvent.Row); ;
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dtBatches);
                if (PickOrderHelper.OpenAdditionalBatchForm(frm, batchNum, _lastItemsSelectedRowids[itemEvent.FormUID]))
                {
                    SetBubbleEvent(false);
                }
            }
            if (itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "SysNum")
            {
                var frm = itemEvent.CurrentForm;
                var dtBatches = frm.DataSources.DataTables.Item("dtBinBat");
                string batchNum = dtBatches.GetValue("Batch", itemEvent.Row); ;
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dtBatches);
                if (PickOrderHelper.OpenSapBatchDetailForm(frm, batchNum, _lastItemsSelectedRowids[itemEvent.FormUID]))
                {
                    SetBubbleEvent(false);
                }
            }
            // The bin code link opens the bin's master data; bubbling is stopped only if BinTools
            // reports that it opened.
            if (itemEvent.ItemUID == "grdBtch" && itemEvent.ColUID == "BinCode")
            {
                var dtBatches = itemEvent.CurrentForm.DataSources.DataTables.Item("dtBinBat");
                string binCode = dtBatches.GetValue("BinCode", itemEvent.Row);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dtBatches);
                if (CylaLia.ProcessForce.Tools.BinAllocations.BinTools.OpenBinMasterData(binCode))
                {
                    SetBubbleEvent(false);
                }
            }

            // Links in grdSelBtn read dtSelBtn and offer Batch and BinCode links, but no SysNum
            // link.
            if (itemEvent.ItemUID == "grdSelBtn" && itemEvent.ColUID == "Batch")
            {
                var frm = itemEvent.CurrentForm;
                var dtBatches = frm.DataSources.DataTables.Item("dtSelBtn");
                string batchNum = dtBatches.GetValue("Batch", itemEvent.Row); ;
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dtBatches);
                if (PickOrderHelper.OpenAdditionalBatchForm(frm, batchNum, _lastItemsSelectedRowids[itemEvent.FormUID]))
                {
                    SetBubbleEvent(false);
                }
            }
            if (itemEvent.ItemUID == "grdSelBtn" && itemEvent.ColUID == "BinCode")
            {
                var dtBatches = itemEvent.CurrentForm.DataSources.DataTables.Item("dtSelBtn");
                string binCode = dtBatches.GetValue("BinCode", itemEvent.Row);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dtBatches);
                if (CylaLia.ProcessForce.Tools.BinAllocations.BinTools.OpenBinMasterData(binCode))
                {
                    SetBubbleEvent(false);
                }
            }

            // ItemUID is not checked here, so a BinAlloc link on any grid opens the allocation
            // form, and bubbling is always stopped.
            if (itemEvent.ColUID == "BinAlloc")
            {
                IPickOrder pOrder = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "pOrderUdo");
                //Open Bin Allocation form
                var binAllocactionForm = new PickOrderBinAllocationForm(ConnectionHolder.Application);
                binAllocactionForm.SetPathToFormXML("UI/Forms/Custom/PickOrderSelector/BinAllocation/DORBEFEN_POBinAlloc.xml");
                var form = binAllocactionForm.LoadForm();
                // Recording the child's UID in udsChild lets OnFormActivateAfter bring that form
                // back to the front.
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsChild").ValueEx = form.UniqueID;
                // The pick line number is taken from the recorded grdItms row, and the clicked row
                // is passed as well.
                PickOrderBinController.FillBinAllocationForm(form, pOrder, BinManageType.Batches, itemEvent.CurrentForm.UniqueID, PickOrderHelper.GetLineNumForSelectedPickLine(itemEvent.CurrentForm, _lastItemsSelectedRowids[itemEvent.FormUID]), itemEvent.Row);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            string formUdKey = itemEvent.CurrentForm.DataSources.UserDataSources.Item("udsChild").ValueEx;
            // While udsChild holds a UID, activating the selector selects that child form instead
            // and stops bubbling, so the child stays in front.
            if (!string.IsNullOrEmpty(formUdKey))
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUdKey).Select();
                SetBubbleEvent(false);
            }
        }
    }
}
