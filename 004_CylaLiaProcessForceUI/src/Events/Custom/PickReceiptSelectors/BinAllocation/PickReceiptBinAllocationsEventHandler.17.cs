/*
 * Handles item events of the CT_BinAllocReceipt form, on which the quantity of each picked receipt
 * line is spread across bin locations. Most callbacks read the form's allocation model through
 * PickReceiptBinController.GetUIAllocation or take bin entries from the event arguments. They then
 * change that model or pass entries to AddBins, redraw the form through the controller and switch
 * it to update mode. The model is always indexed by CurrentPosition for the document row and
 * PickedCurrentPosition for the picked entry, and 1-based matrix rows are reduced by one before
 * use. Pressing item "1" in update mode saves through UpdatePickLReceipt, and closing the form
 * calls ClearParentUDS.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CylaLia.Core;
using CylaLia.Core.DI.Tools;
using Microsoft.CSharp.RuntimeBinder;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{
    /// <summary>
    /// Event handler restricted by its attributes and by HandleEvent to forms of type
    /// CT_BinAllocReceipt.
    /// </summary>
    [EnableEvent("CT_BinAllocReceipt")]
    [ApplyFilter("CT_BinAllocReceipt")]
    class PickReceiptBinAllocationsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds the resize layout once per handler instance, so every callback below can use
        /// formresizer without checking it.
        /// </summary>
        public PickReceiptBinAllocationsEventHandler()
        {
            InitializeFormResizeInfo();
        }

        /// <summary>
        /// Loads the layout from the form XML under the process's current directory, not the
        /// assembly folder, so the file is found only if the working directory holds the UI folder.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            formresizer = new FormResizeInfo(Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/PickReceiptSelectors/BinAllocations/PickReceiptBinAllocationsForm.xml"));
        }

        /// <summary>
        /// Accepts an event only when its form type matches exactly; any other form's events are
        /// not processed here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "CT_BinAllocReceipt";
        }

        /// <summary>
        /// Second half of the arrow-button pair: the before-handler has already moved the row with
        /// UP or DOWN, so this only restores the normal picture and calls Move with NONE.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "up")
            {
                (itemEvent.CurrentForm.Items.Item("up").Specific as global::SAPbouiCOM.PictureBox).Picture = "UP_TRIANGLE";
                PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.NONE);
            }
            if (itemEvent.ItemUID == "down")
            {
                (itemEvent.CurrentForm.Items.Item("down").Specific as global::SAPbouiCOM.PictureBox).Picture = "DOWN_TRIANGLE";
                PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.NONE);
            }
        }
        /// <summary>
        /// Intentionally empty overrides, so no click or before-choose-from-list work runs for this
        /// form.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent) { }

        /// <summary>
        /// Adds the bin picked in the CFL_Bins choose-from-list to the matrix at the row where the
        /// list was opened. Nothing happens when there is no selection or the form is in find mode.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cflEvent = itemEvent.CFL_Event;
            if (cflEvent != null && cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0 && form.Mode != global::SAPbouiCOM.BoFormMode.fm_FIND_MODE)
            {
                if (cflEvent.ChooseFromListUID == "CFL_Bins")
                {
                    List<int> absEntries = new List<int>();
                    // Only the AbsEntry of the first selected row (index 0) is taken, even if
                    // several rows were selected; it is wrapped in a list because AddBins takes a
                    // list.
                    absEntries.Add(cflEvent.SelectedObjects.GetValue("AbsEntry", 0));
                    // Row is 1-based in the matrix, so row 3 becomes index 2 for the controller.
                    PickReceiptBinController.AddBins(form, absEntries, itemEvent.Row - 1);
                }
            }
        }
        /// <summary>
        /// Receives rows chosen in the custom data selector and adds all their bins at once,
        /// starting at the row that opened the selector.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs.MasterFormTypeEx == "CT_BinAllocReceipt" && evargs.Values != null)
            {
                // An empty selection leaves the form untouched.
                if (evargs.Values.Count == 0)
                {
                    return;
                }
                global::SAPbouiCOM.Form form = null;
                // If the form UID no longer resolves to an open form, the lookup throws and the
                // selection is dropped without error.
                try
                {
                    form = ConnectionHolder.Application.Forms.Item(FormUID);
                }
                catch
                {
                    return;
                }
                try
                {
                    // The form is brought to the front and frozen so that adding several bins
                    // redraws only once; the finally block always unfreezes it.
                    form.Select();
                    form.Freeze(true);
                    // Each selected row must carry an AbsEntry value convertible to int. A value
                    // that cannot be converted throws before any bin is added.
                    List<int> absEntries = evargs.Values.Select(v => Convert.ToInt32(v.Value["AbsEntry"])).ToList();
                    PickReceiptBinController.AddBins(form, absEntries, evargs.Row - 1);
                    // A form still in add mode keeps that mode; any other mode becomes update so
                    // the change can be saved.
                    if (form.Mode != global::SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = global::SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Overload for the data selector that passes sorted row data. It writes the BinCode of the
        /// first row into the form's data table and then disposes the selector.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // Runs only while a data selector is registered in DataSelectorHolder.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                var form = ConnectionHolder.Application.Forms.Item(FormUid);
                // For other form types nothing is written and the selector is not disposed here.
                if (form.TypeEx == "CT_BinAllocReceipt")
                    try
                    {
                        form.Freeze(true);
                        // data.Keys[0] is the smallest key of the sorted list, so only the
                        // lowest-numbered selected row is used, and only if it holds values.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            // Writes into column 1, row 0 of dtBinAlloc and then redraws the
                            // matrix from the data source.
                            form.DataSources.DataTables.Item("dtBinAlloc").SetValue(1, 0, (string)data[data.Keys[0]]["BinCode"]);
                            (form.Items.Item("mtxBins").Specific as global::SAPbouiCOM.Matrix).LoadFromDataSourceEx(false);
                        }
                        // The form is set to OK mode, so this write alone does not mark the form
                        // as changed.
                        form.Mode = global::SAPbouiCOM.BoFormMode.fm_OK_MODE;
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Errors are shown to the user and logged rather than thrown back to the
                        // event loop.
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        return;
                    }

                    finally
                    {
                        // Runs after either return, so the form is always unfrozen and the
                        // selector form and its holder are always disposed.
                        form.Freeze(false);
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
            }
        }

        /// <summary>
        /// Recalculates a bin's allocation when a cell in column Alloc changes. Unchanged cells are
        /// skipped so leaving a cell does not trigger work.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "Alloc" && itemEvent.ItemChanged)
            {
                PickReceiptBinController.UpdateBinAllocationQuantity(itemEvent.CurrentForm, itemEvent.Row - 1);
            }
        }

        /// <summary>
        /// Handles the arrow buttons, clearing of allocations and saving before SAP Business One
        /// processes the press.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "up")
            {
                (itemEvent.CurrentForm.Items.Item("up").Specific as global::SAPbouiCOM.PictureBox).Picture = "UP_TRIANGLE_PRESSED";
                // Shows the pressed picture and moves the selection up; OnItemPressedAfter later
                // restores the picture.
                PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.UP);
            }
            if (itemEvent.ItemUID == "down")
            {
                (itemEvent.CurrentForm.Items.Item("down").Specific as global::SAPbouiCOM.PictureBox).Picture = "DOWN_TRIANGLE_PRESSED";
                PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.DOWN);
            }
            if (itemEvent.ItemUID == "btnClAlloc")
            {
                // Clear-all sets Allocated to 0 on every bin of the current picked entry but keeps
                // the bins themselves, then redraws the form from the model.
                BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => b.Allocated = 0);
                PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                itemEvent.CurrentForm.Mode = global::SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
            }
            // Checked last, so a press handled above in the same call cannot reach it. The receipt
            // is written back only when the form is in update mode and item "1" is pressed.
            if (itemEvent.CurrentForm.Mode == global::SAPbouiCOM.BoFormMode.fm_UPDATE_MODE && itemEvent.ItemUID == "1")
            {
                PickReceiptBinController.UpdatePickLReceipt(itemEvent.CurrentForm);
            }
        }

        /// <summary>
        /// Clears parent data for this form after it closes; this runs for every close, whether or
        /// not changes were saved.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            PickReceiptBinController.ClearParentUDS(itemEvent.CurrentForm);
        }

        /// <summary>
        /// Applies the automatic allocation chosen in the btnAlloc combo to the current picked
        /// entry. Every branch rebuilds or adjusts its BinAllocations list, redraws and sets update
        /// mode.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            global::SAPbouiCOM.ButtonCombo alloc = form.Items.Item("btnAlloc").Specific;
            // The selected value is trimmed before it is compared with the keys that ResetButton
            // adds.
            string selected = alloc.Selected.Value.Trim();

            BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
            // Exceptions raised below reach the caller, but the finally block first restores the
            // combo's caption and values.
            try
            {
                if (selected.Equals("Remain"))
                {
                    // Remain adds to the first bin in the list, so that bin must already be a real
                    // bin and not an entry with BinAbsEntry 0.
                    if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].BinAbsEntry == 0)
                    {
                        throw new Exception("Item is not fully allocated to bin locations; bin locations are not available or quantity exceeds the maximum");
                    }
                    // Adds the remaining quantity on top of what the first bin has: Allocated 2
                    // with RemainingQuantity 3 becomes 5.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated += allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = global::SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                if (selected.Equals("DefaultBin"))
                {
                    // Takes the warehouse code before the item code, unlike the last-bin and
                    // current-bin lookups below. A result of 0 means no default bin.
                    var defaultBin = ItemUtils.GetDefaultItemBinLocationForWarehouse(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].WhsCode, allocation.DocumentRows[allocation.CurrentPosition].ItemCode);
                    if (defaultBin == 0)
                    {
                        throw new Exception(string.Format("Item \"{0}\" does not have a specified default bin", allocation.DocumentRows[allocation.CurrentPosition].ItemCode));
                    }
                    // Removes every entry whose BinAbsEntry is zero or more, then adds one entry
                    // with the default bin holding the full Quantity, followed by a
                    // default-constructed entry.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                    BinUIAllocationBins bUIAllocationBins = new BinUIAllocationBins();
                    bUIAllocationBins.BinAbsEntry = defaultBin;
                    bUIAllocationBins.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(bUIAllocationBins);
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = global::SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                if (selected.Equals("LastBin"))
                {
                    // A result of 0 means no last bin was found; the error text comes from the
                    // translations.
                    var lastBin = ItemUtils.GetItemLastBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (lastBin == 0)
                    {
                        throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_BinLications_Quantity_Not_Allocated"));
                    }
                    // Same rebuild as for the default bin: the last bin takes the full Quantity
                    // and a default-constructed entry follows it.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                    BinUIAllocationBins bUIAllocationBins = new BinUIAllocationBins();
                    bUIAllocationBins.BinAbsEntry = lastBin;
                    bUIAllocationBins.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(bUIAllocationBins);
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = global::SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                if (selected.Equals("CurrentBin"))
                {
                    // Returns a list of bin entries. An empty list raises an error before the
                    // current allocations are touched.
                    var currentBins = ItemUtils.GetItemCurrentBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (currentBins.Count == 0)
                    {
                        throw new Exception("No item on any bin location");
                    }
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                    // Adds every current bin with nothing allocated, in the order returned.
                    currentBins.ForEach(binAbsEntry =>
                    {
                        var b = new BinUIAllocationBins();
                        b.BinAbsEntry = binAbsEntry;
                        b.Allocated = 0;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(b);
                    });
                    // The first returned bin then takes the whole Quantity: bins 10, 12 and 15
                    // with Quantity 8 give 10→8, 12→0 and 15→0.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = global::SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                if (selected.Equals("CurrentAndHistorical"))
                {
                    // Same as the current-bin case, but the lookup also returns bins the item has
                    // been in before.
                    var currentBins = ItemUtils.GetItemCurrentAndHistoricalBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (currentBins.Count == 0)
                    {
                        throw new Exception("No item on any bin location");
                    }
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                    currentBins.ForEach(binAbsEntry =>
                    {
                        var b = new BinUIAllocationBins();
                        b.BinAbsEntry = binAbsEntry;
                        b.Allocated = 0;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(b);
                    });
                    // As above, the first returned bin receives the full Quantity and the rest
                    // stay at 0.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = global::SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
            }
            finally
            {
                ResetButton(alloc);
            }
        }

        /// <summary>
        /// Rebuilds the combo after a selection: it removes every value by index 0 until none
        /// remain, then restores the translated caption and the five keys that OnComboSelectAfter
        /// compares against.
        /// </summary>
        private void ResetButton(global::SAPbouiCOM.ButtonCombo btn)
        {
            while (btn.ValidValues.Count > 0)
            {
                btn.ValidValues.Remove(0, global::SAPbouiCOM.BoSearchKey.psk_Index);
            }
            btn.Caption = Translation.GetTranslatedMessage("Bin_AutomaticAllocation");
            btn.ValidValues.Add("Remain", Translation.GetTranslatedMessage("Bin_Remaining"));
            btn.ValidValues.Add("DefaultBin", Translation.GetTranslatedMessage("Bin_DefaultBin"));
            btn.ValidValues.Add("LastBin", Translation.GetTranslatedMessage("Bin_LastBin"));
            btn.ValidValues.Add("CurrentBin", Translation.GetTranslatedMessage("Bin_CurrentBin"));
            btn.ValidValues.Add("CurrentAndHistorical", Translation.GetTranslatedMessage("Bin_CurrentAndHistorical"));
            // Shows only the description text of each value in the combo.
            btn.ExpandType = global::SAPbouiCOM.BoExpandType.et_DescriptionOnly;
        }

        /// <summary>
        /// For a link pressed in the bin column, opens the form behind menu "1611" and searches it
        /// for the bin code of the clicked row.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "bin")
            {
                ConnectionHolder.Application.Menus.Item("1611").Activate();
                var frm = ConnectionHolder.Application.Forms.ActiveForm;
                // If the opened form is not of the expected type, the method returns before the
                // try block, so the default link handling is not cancelled.
                if (frm.Type != 1470000002) { return; }
                try
                {
                    frm.Freeze(true);
                    // Find mode lets the edit text below act as a search field, and clicking item
                    // "1470000004" runs the search.
                    frm.Mode = global::SAPbouiCOM.BoFormMode.fm_FIND_MODE;
                    BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                    var editText = (global::SAPbouiCOM.EditText)frm.Items.Item("1470000031").Specific;
                    // Row is 1-based, so matrix row 2 reads the BinCode of BinAllocations[1] of
                    // the current picked entry.
                    editText.Value = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[itemEvent.Row - 1].BinCode;
                    (frm.Items.Item("1470000004") as global::SAPbouiCOM.Item).Click();
                }
                finally
                {
                    frm.Freeze(false);
                    // Cancels the default link behaviour whenever the search was attempted, even
                    // if it failed.
                    this.SetBubbleEvent(false);
                }
            }
        }
        /// <summary>
        /// Rearranges controls using the loaded layout, and only while the form is visible.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
        }
    }
}
