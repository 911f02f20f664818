/*
 * Handles SAP Business One UI events for forms of type "CT_BinAllocReceipt", where the picked
 * quantities of a document row are spread over bin locations. Most handlers read the form's
 * allocation model through PickReceiptBinController.GetUIAllocation. They edit the bin list of the
 * row at CurrentPosition and its picked entry at PickedCurrentPosition, then call ReloadForm and
 * put the form into update mode. Bins arrive from a choose-from-list, from a data selector or from
 * the automatic-allocation button combo, whose options are rebuilt after every selection. Pressing
 * button "1" in update mode writes the changes through UpdatePickLReceipt.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CylaLia.Core.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{
    /// <summary>
    /// The attributes enable and filter events for this form type, and HandleEvent checks the same
    /// type again.
    /// </summary>
    [EnableEvent("CT_BinAllocReceipt")]
    [ApplyFilter("CT_BinAllocReceipt")]
    internal class PickReceiptBinAllocationsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Resize information is built once for each handler instance, so the form XML file must
        /// exist when the handler is constructed.
        /// </summary>
        public PickReceiptBinAllocationsEventHandler()
        {
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            // The path is resolved against the process's current directory, not the assembly
            // location, so changing the working directory moves where the layout is read from. The
            // result feeds OnFormResizeAfter.
            formresizer = new FormResizeInfo(System.IO.Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/PickReceiptSelectors/BinAllocations/PickReceiptBinAllocationsForm.xml"));
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for the bin allocation form type, so events from every other form
            // are ignored here.
            return itemEvent.FormTypeEx == "CT_BinAllocReceipt";
        }


        /// <summary>
        /// The actual UP or DOWN move happens in OnItemPressedBefore, which also shows the pressed
        /// picture. This after-handler only restores the normal arrow picture and calls Move with
        /// Direction.NONE.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "up")
            {
                (itemEvent.CurrentForm.Items.Item("up").Specific as PictureBox).Picture = "UP_TRIANGLE";
                PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.NONE);
            }
            if (itemEvent.ItemUID == "down")
            {
                (itemEvent.CurrentForm.Items.Item("down").Specific as PictureBox).Picture = "DOWN_TRIANGLE";
                PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.NONE);
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Acts only when the choose-from-list returned at least one row, the form is not in
            // find mode and the list is CFL_Bins. Any failed check leaves the form untouched.
            Form form = itemEvent.CurrentForm;
            IChooseFromListEvent cfl = itemEvent.CFL_Event;
            List<int> bins;
            if (cfl != null)
                if (cfl.SelectedObjects != null)
                    if (cfl.SelectedObjects.Rows.Count > 0)
                        if (form.Mode != BoFormMode.fm_FIND_MODE)
                            if (cfl.ChooseFromListUID == "CFL_Bins")
                            {
                                bins = new List<int>();
                                // Only the first selected row's AbsEntry is taken, even if several
                                // rows were chosen.
                                bins.Add(cfl.SelectedObjects.GetValue("AbsEntry", 0));
                                // Row is 1-based in the matrix event, so clicking row 3 passes
                                // index 2 to AddBins.
                                PickReceiptBinController.AddBins(form, bins, itemEvent.Row - 1);
                            }
        }

        /// <summary>
        /// The data-selector path accepts several selections at once and ignores events for other
        /// master form types or an empty value list.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs.MasterFormTypeEx == "CT_BinAllocReceipt")
                if (evargs.Values != null)
                    if (evargs.Values.Count != 0)
                    {
                        Form form;
                        // If no open form has this FormUID, the selection is dropped silently.
                        try { form = ConnectionHolder.Application.Forms.Item(FormUID); }
                        catch { return; }
                        try
                        {
                            form.Select();
                            // Freeze sits inside try with Freeze(false) in finally, so the form is
                            // unfrozen even when conversion or AddBins throws; the exception still
                            // propagates.
                            form.Freeze(true);
                            // Every selected value must carry an "AbsEntry" convertible to int; a
                            // non-numeric value makes Convert.ToInt32 throw before any bin is
                            // added.
                            List<int> bins = evargs.Values.Select(v => Convert.ToInt32(v.Value["AbsEntry"])).ToList();
                            PickReceiptBinController.AddBins(form, bins, evargs.Row - 1);
                            // Add mode is kept, and any other mode becomes update mode, so the OK
                            // button later triggers UpdatePickLReceipt.
                            if (form.Mode != BoFormMode.fm_ADD_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
        }

        /// <summary>
        /// Acts only while DataSelectorHolder has a form UID. Writes the chosen BinCode into column
        /// 1, row 0 of "dtBinAlloc" and reloads "mtxBins" from it. Errors are shown to the user
        /// rather than rethrown.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                // This lookup is outside the try, so a missing form throws straight out without
                // disposing the data selector.
                Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                if (form.TypeEx == "CT_BinAllocReceipt")
                {
                    try
                    {
                        form.Freeze(true);
                        // SortedList keys are ordered, so data.Keys[0] is the smallest key and
                        // only that entry is used. For keys {2, 5}, entry 2 is applied and entry 5
                        // is ignored.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            form.DataSources.DataTables.Item("dtBinAlloc").SetValue(1, 0, (string)data[data.Keys[0]]["BinCode"]);
                            ((form.Items.Item("mtxBins").Specific) as Matrix).LoadFromDataSourceEx(false);
                            if (form.Mode != BoFormMode.fm_ADD_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                        // The finally block disposes the selector form and its holder after any
                        // outcome, including an exception or empty data.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a changed value in the "Alloc" column recalculates the allocation, for the
            // 0-based row index.
            if (itemEvent.ColUID == "Alloc" && itemEvent.ItemChanged)
            {
                PickReceiptBinController.UpdateBinAllocationQuantity(itemEvent.CurrentForm, itemEvent.Row - 1);
            }
        }

        /// <summary>
        /// Runs before SAP processes the press, so the move, the clearing and the save all happen
        /// before the default button action.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "up")
            {
                (itemEvent.CurrentForm.Items.Item("up").Specific as PictureBox).Picture = "UP_TRIANGLE_PRESSED";
                PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.UP);
            }
            if (itemEvent.ItemUID == "down")
            {
                (itemEvent.CurrentForm.Items.Item("down").Specific as PictureBox).Picture = "DOWN_TRIANGLE_PRESSED";
                PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.DOWN);
            }

            if (itemEvent.ItemUID == "btnClAlloc")
            {
                var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                // Sets every allocated quantity of the current picked entry to zero but keeps the
                // bin entries themselves.
                allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => b.Allocated = 0);
                PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }

            // The save runs only when the form is in update mode. Pressing "1" in add or ok mode
            // does not call UpdatePickLReceipt.
            if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE && itemEvent.ItemUID == "1")
                PickReceiptBinController.UpdatePickLReceipt(itemEvent.CurrentForm);
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Closing the form hands the form to ClearParentUDS so the parent's user data sources
            // are reset.
            PickReceiptBinController.ClearParentUDS(itemEvent.CurrentForm);
        }
        /// <summary>
        /// Each key from the combo rebuilds or adjusts the bin list of the current picked entry. A
        /// branch whose lookup finds nothing throws with a message, and the exception reaches the
        /// caller. The finally block always rebuilds the combo so the next selection starts fresh.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ButtonCombo btn = form.Items.Item("btnAlloc").Specific as ButtonCombo;

            var key = btn.Selected.Value.Trim();
            var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
            try
            {
                if (key.Equals("Remain"))
                {
                    // "Remain" needs a real bin in the first entry, because the whole remaining
                    // quantity is added to that entry.
                    if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].BinAbsEntry == 0)
                        throw new Exception("Item is not fully allocated to bin locations; bin locations are not available or quantity exceeds the maximum");
                    // The remaining quantity is added on top of what is already there. For
                    // example, 4 already allocated plus 6 remaining gives 10 in the first bin.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated +=
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                if (key.Equals("DefaultBin"))
                {
                    // Looks up the item's default bin in the row's warehouse; 0 means no default
                    // bin, which ends the branch with an exception.
                    var defualtBin = ItemUtils.GetDefaultItemBinLocationForWarehouse(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].WhsCode, allocation.DocumentRows[allocation.CurrentPosition].ItemCode);
                    if (defualtBin == 0)
                        throw new Exception(string.Format("Item \"{0}\" does not have a specified default bin", allocation.DocumentRows[allocation.CurrentPosition].ItemCode));
                    // Removes every entry whose BinAbsEntry is zero or greater, so only entries
                    // with negative BinAbsEntry survive the rebuild.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                    BinUIAllocationBins defaltInfo = new BinUIAllocationBins();
                    defaltInfo.BinAbsEntry = defualtBin;
                    // The full picked Quantity goes into the single default bin.
                    defaltInfo.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(defaltInfo);
                    // An empty entry is appended after the real bins, as every branch that
                    // rebuilds the list does.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                if (key.Equals("LastBin"))
                {
                    // This call takes ItemCode before WhsCode, the reverse of the default-bin
                    // lookup above; a return of 0 throws a translated message.
                    var absentry = ItemUtils.GetItemLastBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (absentry == 0)
                        throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_BinLications_Quantity_Not_Allocated"));
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                    BinUIAllocationBins defaltInfo = new BinUIAllocationBins();
                    defaltInfo.BinAbsEntry = absentry;
                    defaltInfo.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(defaltInfo);
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                if (key.Equals("CurrentBin"))
                {
                    // Every bin that currently holds the item is listed with zero allocated, and
                    // then the whole quantity goes to the first one. For bins [12, 7, 30] and
                    // quantity 5, bin 12 gets 5 and the others keep 0, followed by the empty
                    // entry.
                    List<int> absentries = ItemUtils.GetItemCurrentBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (absentries.Count == 0) throw new Exception("No item on any bin location");
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                    absentries.ForEach(binAbsEntry =>
                    {
                        BinUIAllocationBins currentAndHistorical = new BinUIAllocationBins();
                        currentAndHistorical.BinAbsEntry = binAbsEntry;
                        currentAndHistorical.Allocated = 0;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(currentAndHistorical);
                    });
                    // Index 0 here is the first bin returned by the lookup, since the loop above
                    // added them in order after the removal.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                if (key.Equals("CurrentAndHistorical"))
                {
                    // Same rebuild as "CurrentBin", but the list also contains bins that held the
                    // item in the past.
                    var absEntries = ItemUtils.GetItemCurrentAndHistoricalBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (absEntries.Count == 0) throw new Exception("No item on any bin location");
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                    absEntries.ForEach(binAbsEntry =>
                    {
                        BinUIAllocationBins currentAndHistorical = new BinUIAllocationBins();
                        currentAndHistorical.BinAbsEntry = binAbsEntry;
                        currentAndHistorical.Allocated = 0;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(currentAndHistorical);
                    });
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            finally {
                // Rebuilt even when a branch threw, so the combo never stays on the chosen option.
                ResetButton(btn);
            }



        }

        /// <summary>
        /// Removes entries at index 0 until the list is empty, then re-adds the five options. Their
        /// keys must match the strings tested in OnComboSelectAfter, or a selection will match no
        /// branch.
        /// </summary>
        private void ResetButton(ButtonCombo btn)
        {
            while (btn.ValidValues.Count > 0) btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            btn.Caption = Translation.GetTranslatedMessage("Bin_AutomaticAllocation");
            btn.ValidValues.Add("Remain", Translation.GetTranslatedMessage("Bin_Remaining"));
            btn.ValidValues.Add("DefaultBin", Translation.GetTranslatedMessage("Bin_DefaultBin"));
            btn.ValidValues.Add("LastBin", Translation.GetTranslatedMessage("Bin_LastBin"));
            btn.ValidValues.Add("CurrentBin", Translation.GetTranslatedMessage("Bin_CurrentBin"));
            btn.ValidValues.Add("CurrentAndHistorical", Translation.GetTranslatedMessage("Bin_CurrentAndHistorical"));
            // Shows only the translated descriptions in the dropdown, not the keys.
            btn.ExpandType = BoExpandType.et_DescriptionOnly;
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the link arrow in the "bin" column is handled; links in other columns keep
            // their default behavior.
            if (itemEvent.ColUID == "bin")
            {
                var app = ConnectionHolder.Application;
                app.Menus.Item("1611").Activate();
                var form = app.Forms.ActiveForm;
                // If the activated form is not of the expected type, the handler returns before
                // the try, so the default link action is not suppressed.
                if (form.Type != 1470000002)
                    return;
                try
                {
                    form.Freeze(true);
                    // The form is switched to find mode, the bin code of the clicked row (1-based
                    // row to 0-based index) is written into the search field, and the button is
                    // clicked to run the search.
                    form.Mode = BoFormMode.fm_FIND_MODE;
                    var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                    ((EditText)form.Items.Item("1470000031").Specific).Value =
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition]
                            .BinAllocations[itemEvent.Row - 1].BinCode;
                    form.Items.Item("1470000004").Click(BoCellClickType.ct_Regular);
                }
                finally
                {
                    form.Freeze(false);
                    // Suppresses SAP's default link handling once the form has been opened,
                    // whether the search succeeded or threw.
                    this.SetBubbleEvent(false);
                }
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;
            form = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden.
            if (form.Visible)
                formresizer.Resize(ref form);
        }
    }
}
