/*
 * Handles SAP Business One UI events for forms of type "CT_BinAllocReceipt", where the picked
 * quantities of document rows are spread over bin locations. Most handlers get a BinUIAllocation
 * model from PickReceiptBinController.GetUIAllocation and work on one picked line, addressed by
 * CurrentPosition (document row) and PickedCurrentPosition (picked line). They change that line's
 * BinAllocations list, then call ReloadForm to redraw and switch the form to update mode. Bins
 * picked through the choose-from-list or the data selector go to AddBins at a zero-based matrix
 * row. Pressing "1" in update mode writes the result back through UpdatePickLReceipt, and closing
 * the form calls ClearParentUDS.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.BusinessObjects;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgsExtended;
using CylaLia.Core.UI.Events.UDF;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{
    /// <summary>
    /// The attributes bind the handler to form type "CT_BinAllocReceipt", and HandleEvent repeats
    /// that check for each event.
    /// </summary>
    [EnableEvent("CT_BinAllocReceipt")]
    [ApplyFilter("CT_BinAllocReceipt")]
    class PickReceiptBinAllocationsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Loads the resize layout once for each handler instance; OnFormResizeAfter uses the
        /// resulting formresizer.
        /// </summary>
        public PickReceiptBinAllocationsEventHandler()
        {
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is built from the process's current directory, so the form XML must
                // exist under it; the catch only rethrows, so any failure comes out of the
                // constructor.
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI/Forms/Custom/PickReceiptSelectors/BinAllocations/PickReceiptBinAllocationsForm.xml"));
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Returns true only for events raised on forms of the bin allocation type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "CT_BinAllocReceipt";
        }

        /// <summary>
        /// Pairs with OnItemPressedBefore: the before-press shows the pressed picture and moves UP
        /// or DOWN, and the after-press restores the normal picture and calls Move with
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
            Form form = itemEvent.CurrentForm;
            // Acts only when the event carries at least one selected row, the form is not in find
            // mode and the list is "CFL_Bins".
            if (itemEvent.CFL_Event != null && itemEvent.CFL_Event.SelectedObjects != null && itemEvent.CFL_Event.SelectedObjects.Rows.Count > 0 && form.Mode != BoFormMode.fm_FIND_MODE && itemEvent.CFL_Event.ChooseFromListUID == "CFL_Bins")
            {
                var binLocationAbsEntries = new List<int>();
                // The dynamic lets the value from GetValue("AbsEntry", 0) convert to int at run
                // time when it is added; only the first selected row is used.
                dynamic selected = itemEvent.CFL_Event.SelectedObjects;

                binLocationAbsEntries.Add(selected.GetValue("AbsEntry", 0));

                // itemEvent.Row is one-based, so matrix row 3 becomes index 2 for AddBins.
                PickReceiptBinController.AddBins(form, binLocationAbsEntries, itemEvent.Row - 1);
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Ignores selections meant for other master forms and null or empty value lists.
            if (evargs.MasterFormTypeEx != "CT_BinAllocReceipt" || evargs.Values == null)
                return;
            if (evargs.Values.Count == 0)
                return;
            Form f;
            // If the form UID cannot be resolved, the selection is dropped without an error.
            try
            {
                f = ConnectionHolder.Application.Forms.Item(FormUID);
            }
            catch
            {
                return;
            }

            try
            {
                // The form is frozen while AddBins redraws it; the finally unfreezes it even when
                // AddBins throws.
                f.Select();
                f.Freeze(true);
                // Each selected value must hold an "AbsEntry" key convertible to int, or the
                // exception leaves the handler after unfreezing.
                var binLocationAbsEntries = evargs.Values.Select(v => Convert.ToInt32(v.Value["AbsEntry"])).ToList();

                PickReceiptBinController.AddBins(f, binLocationAbsEntries, evargs.Row - 1);
                // Add mode is kept; any other mode becomes update mode, so a later press of "1"
                // runs UpdatePickLReceipt in OnItemPressedBefore.
                if (f.Mode != BoFormMode.fm_ADD_MODE)
                    f.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            finally
            {
                f.Freeze(false);
            }
        }

        /// <summary>
        /// This overload takes raw selector rows keyed by int, and does anything only while
        /// DataSelectorHolder.FormUid is set and the target form has the bin allocation type.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                var f = ConnectionHolder.Application.Forms.Item(FormUid);

                if (f.TypeEx == "CT_BinAllocReceipt")
                {
                    try
                    {
                        f.Freeze(true);

                        // Uses only the entry with the lowest key: its "BinCode" goes into column
                        // 1, row 0 of "dtBinAlloc", and then the matrix reloads from that data
                        // table.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            f.DataSources.DataTables.Item("dtBinAlloc").SetValue(1, 0, (string)data[data.Keys[0]]["BinCode"]);
                            ((f.Items.Item("mtxBins").Specific) as Matrix).LoadFromDataSourceEx();
                        }
                        // The form goes to OK mode whether or not data was written.
                        f.Mode = BoFormMode.fm_OK_MODE;
                    }
                    catch (Exception ex)
                    {
                        // Errors are shown as a small message instead of being rethrown.
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, smallMessage: true, exception: ex);
                    }
                    finally
                    {
                        f.Freeze(false);
                        // The selector form and holder are disposed on every path, including after
                        // an error.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }



            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Reacts only to changed cells in the "Alloc" column, and passes the zero-based row.
            if (itemEvent.ColUID == "Alloc" && itemEvent.ItemChanged)
                PickReceiptBinController.UpdateBinAllocationQuantity(itemEvent.CurrentForm, itemEvent.Row - 1);
        }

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

            // Clearing keeps every bin row of the current picked line but sets each Allocated to
            // 0, then redraws and marks the form changed.
            if (itemEvent.ItemUID == "btnClAlloc")
            {
                BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => b.Allocated = 0);
                PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }

            // The OK button in update mode saves through UpdatePickLReceipt before the default
            // action; in other modes nothing extra runs.
            if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE && itemEvent.ItemUID == "1")
            {
                PickReceiptBinController.UpdatePickLReceipt(itemEvent.CurrentForm);
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            PickReceiptBinController.ClearParentUDS(itemEvent.CurrentForm);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            var btn = (form.Items.Item("btnAlloc").Specific as ButtonCombo);
            // The trimmed key must match one of the keys that ResetButton adds; any other value
            // changes nothing.
            string allocationMethod = btn.Selected.Value.Trim();

            // The model is fetched before the try, so if this call fails ResetButton is not
            // reached.
            var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);

            try
            {
                if (allocationMethod.Equals("Remain"))
                {

                    
                    // "Remain" needs a bin on the first row: a first row with BinAbsEntry 0 has no
                    // bin to take the rest, so it throws.
                    if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].BinAbsEntry == 0)
                    {
                        throw new Exception("Item is not fully allocated to bin locations; bin locations are not available or quantity exceeds the maximum");
                    }

                    // Adds the remaining quantity to the first bin; for example, Allocated 4 and
                    // RemainingQuantity 6 give 10.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated += allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                if (allocationMethod.Equals("DefaultBin"))
                {
                    // This helper takes the warehouse before the item code, while the other
                    // lookups take the item code first.
                    int binAbsEntry = ItemUtils.GetDefaultItemBinLocationForWarehouse(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].WhsCode, allocation.DocumentRows[allocation.CurrentPosition].ItemCode);
                    if (binAbsEntry == 0)
                    {
                        throw new Exception(string.Format("Item \"{0}\" does not have a specified default bin", allocation.DocumentRows[allocation.CurrentPosition].ItemCode));
                    }

                    // The predicate matches every row with BinAbsEntry zero or above, empty rows
                    // included, so only rows with negative entries survive.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);

                    BinUIAllocationBins binAlloc = new BinUIAllocationBins();
                    binAlloc.BinAbsEntry = binAbsEntry;
                    // The whole picked Quantity goes to the one bin, and an empty
                    // BinUIAllocationBins row is appended after it.
                    binAlloc.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(binAlloc);
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                if (allocationMethod.Equals("LastBin"))
                {
                    // Same steps as DefaultBin, using the bin the item was last in; 0 means none
                    // was found.
                    int binAbsEntry = ItemUtils.GetItemLastBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (binAbsEntry == 0)
                    {
                        throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_BinLications_Quantity_Not_Allocated"));
                    }
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);

                    BinUIAllocationBins binAlloc = new BinUIAllocationBins();
                    binAlloc.BinAbsEntry = binAbsEntry;
                    binAlloc.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(binAlloc);
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                if (allocationMethod.Equals("CurrentBin"))
                {
                    // Every current bin is added with 0 and the first one then gets the full
                    // Quantity; for example, bins [12, 15] and Quantity 8 give 12:8, 15:0 and an
                    // empty row.
                    List<int> binAbsEntries = ItemUtils.GetItemCurrentBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (binAbsEntries.Count == 0)
                        throw new Exception("No item on any bin location");

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);

                    binAbsEntries.ForEach(binAbsEntry =>
                    {
                        BinUIAllocationBins binAlloc = new BinUIAllocationBins();
                        binAlloc.BinAbsEntry = binAbsEntry;
                        binAlloc.Allocated = 0;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(binAlloc);
                    });

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                if (allocationMethod.Equals("CurrentAndHistorical"))
                {
                    // Same steps as CurrentBin, over the list that also holds historical bins.
                    List<int> binAbsEntries = ItemUtils.GetItemCurrentAndHistoricalBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (binAbsEntries.Count == 0)
                        throw new Exception("No item on any bin location");

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);

                    binAbsEntries.ForEach(binAbsEntry =>
                    {
                        BinUIAllocationBins binAlloc = new BinUIAllocationBins();
                        binAlloc.BinAbsEntry = binAbsEntry;
                        binAlloc.Allocated = 0;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(binAlloc);
                    });

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            finally
            {
                // The finally rebuilds the button even after a throw, and the exception still
                // propagates to the caller.
                ResetButton(btn);
            }
        }

        private void ResetButton(ButtonCombo btn)
        {
            // Removes entries at index 0 until none are left, then adds back the five methods in a
            // fixed order under the translated caption.
            while (btn.ValidValues.Count != 0)
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);

            btn.Caption = Translation.GetTranslatedMessage("Bin_AutomaticAllocation");
            btn.ValidValues.Add("Remain", Translation.GetTranslatedMessage("Bin_Remaining"));
            btn.ValidValues.Add("DefaultBin", Translation.GetTranslatedMessage("Bin_DefaultBin"));
            btn.ValidValues.Add("LastBin", Translation.GetTranslatedMessage("Bin_LastBin"));
            btn.ValidValues.Add("CurrentBin", Translation.GetTranslatedMessage("Bin_CurrentBin"));
            btn.ValidValues.Add("CurrentAndHistorical", Translation.GetTranslatedMessage("Bin_CurrentAndHistorical"));
            // Only the translated descriptions are shown, while the keys stay available to
            // OnComboSelectAfter.
            btn.ExpandType = BoExpandType.et_DescriptionOnly;
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            // A link in the "bin" column opens the bin location form and looks up the bin code of
            // the clicked row.
            if (itemEvent.ColUID == "bin")
            {
                //1611 - MENU_OPEN_BIN_LOCATION
                ConnectionHolder.Application.Menus.Item("1611").Activate();

                Form form = ConnectionHolder.Application.Forms.ActiveForm;

                // If the active form is not of type 1470000002, this returns before the try, so
                // the default link handling is not stopped.
                if (form.Type != 1470000002)
                    return;

                try
                {
                    form.Freeze(true);
                    // In find mode the clicked row's BinCode is written into item 1470000031 and
                    // item 1470000004 is clicked; Row is one-based, hence the minus 1.
                    form.Mode = BoFormMode.fm_FIND_MODE;

                    var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);

                    (form.Items.Item("1470000031").Specific as EditText).Value = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[itemEvent.Row - 1].BinCode;
                    ((SAPbouiCOM.Item)form.Items.Item("1470000004")).Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                }
                finally
                {
                    form.Freeze(false);
                    // Cancelling the bubble keeps the default link action from running as well,
                    // even when the lookup throws.
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var f = itemEvent.CurrentForm;
            // Resizes only while the form is visible.
            if (f.Visible)
            {
                formresizer.Resize(ref f);
            }
        }

    }



}
