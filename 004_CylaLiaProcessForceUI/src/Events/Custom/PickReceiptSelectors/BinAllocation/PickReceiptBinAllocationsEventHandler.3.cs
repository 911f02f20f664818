/*
 * Handles SAPbouiCOM events for forms of type CT_BinAllocReceipt, where the quantity picked for a
 * receipt line is split across bin locations. Most handlers pass work to PickReceiptBinController.
 * Handlers that change allocations in code follow one sequence: GetUIAllocation reads the
 * BinUIAllocation model, the handler edits the BinAllocations list of
 * DocumentRows[CurrentPosition].Picked[PickedCurrentPosition], ReloadForm writes the model back,
 * and the form is put in update mode. Update mode matters later, because pressing item "1" calls
 * UpdatePickLReceipt only in that mode. Other handlers filter the bin choose-from-list by
 * warehouse, add bins picked in a list or the data selector, step between rows with the up and
 * down pictures, open bins through matrix links and resize the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SAPbouiCOM;

using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{
    /// <summary>
    /// HandleEvent below repeats this form type check in code.
    /// </summary>
    [EnableEvent("CT_BinAllocReceipt")]
    [ApplyFilter("CT_BinAllocReceipt")]
    internal class PickReceiptBinAllocationsEventHandler : ApplicationItemEvent
    {


        /// <summary>
        /// The resize layout is loaded once, when the handler is constructed.
        /// </summary>
        public PickReceiptBinAllocationsEventHandler()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is resolved against the process's current directory, so the layout XML
                // must exist under the working directory at runtime. A failure here propagates out
                // of the constructor.
                formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/PickReceiptSelectors/BinAllocations/PickReceiptBinAllocationsForm.xml"));

            }
            catch(Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns true only when FormTypeEx equals CT_BinAllocReceipt exactly; the comparison is
        /// case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                bool result = itemEvent.FormTypeEx == "CT_BinAllocReceipt";
                return result;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The row step itself happens in OnItemPressedBefore. This after-press handler puts back
        /// the normal triangle picture that the before handler swapped for the pressed one, then
        /// calls Move again with Direction.NONE.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "up")
                {
                    ((PictureBox)(itemEvent.CurrentForm.Items.Item("up").Specific)).Picture = "UP_TRIANGLE";
                    PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.NONE);
                }

                if (itemEvent.ItemUID == "down")
                {
                    ((PictureBox)(itemEvent.CurrentForm.Items.Item("down").Specific)).Picture = "DOWN_TRIANGLE";
                    PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.NONE);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Before the bin choose-from-list opens, this limits it to bins whose WhsCode equals the
        /// value in tbxWhsCode.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                SAPbouiCOM.ChooseFromListEvent choose_event = itemEvent.CFL_Event;

                SAPbouiCOM.Items items = form.Items;
                SAPbouiCOM.EditText warehouseCodeEditText = (SAPbouiCOM.EditText)items.Item("tbxWhsCode").Specific;
                // CFL_Bins is looked up before the UID check, so the form must contain that list
                // even when another choose-from-list raised the event.
                SAPbouiCOM.ChooseFromList fromList = form.ChooseFromLists.Item("CFL_Bins");

                try
                {
                    if (choose_event.ChooseFromListUID == "CFL_Bins")
                    {
                        // Trim makes a field that holds only spaces count as empty; an empty
                        // warehouse code means no new conditions are set.
                        var warehouseCode = warehouseCodeEditText.Value.Trim();
                        if (!string.IsNullOrEmpty(warehouseCode))
                        {
                            // For example, a warehouse code of 01 produces the single condition
                            // WhsCode equal to 01.
                            var conditions = new SAPbouiCOM.Conditions();
                            var condition = conditions.Add();
                            condition.Alias = "WhsCode";
                            condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                            condition.CondVal = warehouseCode;

                            fromList.SetConditions(conditions);
                        }
                    }
                }
                finally
                {
                    // The COM wrappers are released in finally, so they are freed even if
                    // SetConditions throws. The form object is not in this list.
                    Memory.ReleaseComObject(fromList, warehouseCodeEditText, items, choose_event);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Handles a bin chosen from CFL_Bins. Nothing happens when there is no selection or when
        /// the form is in find mode.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                SAPbouiCOM.ChooseFromListEvent choose_event = itemEvent.CFL_Event;

                if (choose_event != null
                    && choose_event.SelectedObjects != null
                    && choose_event.SelectedObjects.Rows.Count > 0
                    && form.Mode != BoFormMode.fm_FIND_MODE
                    && choose_event.ChooseFromListUID == "CFL_Bins"
                    )
                {
                    List<int> selectedBins = new List<int>();
                    // Only the AbsEntry of the first selected row is used, even if several rows
                    // come back.
                    selectedBins.Add(choose_event.SelectedObjects.GetValue("AbsEntry", 0));
                    // itemEvent.Row counts from 1, but AddBins takes a zero-based index, so matrix
                    // row 3 becomes index 2.
                    PickReceiptBinController.AddBins(form, selectedBins, itemEvent.Row - 1);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Receives the rows chosen in the data selector for this form type. An empty Values list
        /// returns before the parent form is touched.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                if (evargs.MasterFormTypeEx == "CT_BinAllocReceipt" && evargs.Values != null)
                {
                    if (evargs.Values.Count == 0)
                    {
                        return;
                    }

                    SAPbouiCOM.Form parentForm = null;

                    try
                    {
                        // The form may have been closed while the selector was open. The lookup
                        // then throws and the selection is dropped without an error.
                        parentForm = ConnectionHolder.Application.Forms.Item(FormUID);
                    }
                    catch
                    {
                        // Parent form no longer exists — skip
                        return;
                    }
                    try
                    {

                        parentForm.Select();
                        parentForm.Freeze(true);
                        // Converts each selected row's AbsEntry to int, keeping the selector's
                        // order. A row without an AbsEntry key throws.
                        var selectedBins = evargs.Values.Select(v => Convert.ToInt32(v.Value["AbsEntry"])).ToList();
                        // The same 1-based to 0-based row shift as in OnChooseFromListAfter.
                        PickReceiptBinController.AddBins(parentForm, selectedBins, evargs.Row - 1);

                        // A form in add mode stays in add mode. Any other mode becomes update
                        // mode, so the added bins are saved on OK.
                        if (parentForm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    finally
                    {
                        // Unfreezes even when AddBins throws, so the form stays usable.
                        parentForm.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Handles a selector result that carries a BinCode. It runs only while
        /// DataSelectorHolder.FormUid is set, and only for parent forms of type CT_BinAllocReceipt.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
                {
                    // This lookup sits outside the inner try, so a closed form throws to the
                    // caller instead of being shown through ExceptionHandler.
                    var parentForm = ConnectionHolder.Application.Forms.Item(FormUid);
                    if (parentForm.TypeEx == "CT_BinAllocReceipt")
                    {
                        try
                        {
                            parentForm.Freeze(true);
                            // Only the entry with the lowest key in the sorted list is used. Both
                            // the list and that entry's dictionary must be non-empty.
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                            {
                                // Writes BinCode to column 1, row 0 of dtBinAlloc, then reloads
                                // mtxBins from its data source. The cast throws if BinCode is not
                                // a string.
                                parentForm.DataSources.DataTables.Item("dtBinAlloc").SetValue(1, 0, (string)data[data.Keys[0]]["BinCode"]);
                                (((Matrix)parentForm.Items.Item("mtxBins").Specific) as IMatrix).LoadFromDataSourceEx(false);

                                // A form in add mode stays in add mode. Any other mode becomes
                                // update mode so the selected bin code is saved.
                                if (parentForm.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            // Errors are shown to the user and not rethrown, so the finally block
                            // below still closes the selector.
                            ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                        }
                        finally
                        {
                            // Disposing both the selector form and its holder clears
                            // DataSelectorHolder.FormUid, so a later selection does not reach this
                            // branch by mistake.
                            parentForm.Freeze(false);
                            DataSelectorForm.Dispose();
                            DataSelectorHolder.Dispose();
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
        /// When a cell in the Alloc column has been edited and validated, the controller
        /// recalculates that row's allocation. Row 1 of the matrix maps to index 0.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ColUID == "Alloc" && itemEvent.ItemChanged)
                {
                    PickReceiptBinController.UpdateBinAllocationQuantity(itemEvent.CurrentForm, itemEvent.Row - 1);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Runs before the form's own processing. Each item check is independent, and the mode test
        /// for item "1" reads the mode at the moment of the press.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "up")
                {
                    ((PictureBox)(itemEvent.CurrentForm.Items.Item("up").Specific)).Picture = "UP_TRIANGLE_PRESSED";

                    // Shows the pressed picture while the row moves. OnItemPressedAfter restores
                    // the normal picture.
                    PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.UP);
                }

                if (itemEvent.ItemUID == "down")
                {
                    ((PictureBox)(itemEvent.CurrentForm.Items.Item("down").Specific)).Picture = "DOWN_TRIANGLE_PRESSED";

                    PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.DOWN);
                }

                if (itemEvent.ItemUID == "btnClAlloc")
                {
                    // Clear allocation keeps every bin entry of the picked line and only sets its
                    // quantity to zero. For example, bins holding 5, 2 and 0 all end up at 0.
                    var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => b.Allocated = 0);
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    // Forced to update mode so that the next press of "1" saves the cleared
                    // quantities.
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE && itemEvent.ItemUID == "1")
                {
                    // Saves the allocation through the controller before item "1" is processed,
                    // and only when the form is in update mode.
                    PickReceiptBinController.UpdatePickLReceipt(itemEvent.CurrentForm);
                }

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
                // Clears the parent's user data sources once this form has closed.
                PickReceiptBinController.ClearParentUDS(itemEvent.CurrentForm);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Applies the automatic allocation chosen on the btnAlloc combo button. Every branch edits
        /// the picked line that is currently shown and then reloads the form. Any exception thrown
        /// here propagates after the button has been reset.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                SAPbouiCOM.ButtonCombo cmb = form.Items.Item("btnAlloc").Specific as SAPbouiCOM.ButtonCombo;
                var selectedValue = cmb.Selected.Value.Trim();
                BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);

                try
                {
                    if (selectedValue.Equals("Remain"))
                    {
                        // Remaining adds the line's RemainingQuantity to the first bin entry. An
                        // AbsEntry of 0 in that first entry means there is no real bin to receive
                        // it. For example, 4 allocated and 6 remaining gives 10.
                        if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].BinAbsEntry == 0)
                        {
                            throw new Exception("Item is not fully allocated to bin locations; bin locations are not available or quantity exceeds the maximum");
                        }

                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated += allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;
                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                    if (selectedValue.Equals("DefaultBin"))
                    {
                        // The default bin helper takes warehouse before item, while the last,
                        // current and historical helpers below take item before warehouse. The
                        // arguments follow each helper's own order.
                        var binAbsEntry = ItemUtils.GetDefaultItemBinLocationForWarehouse(
                            string.Empty,
                            allocation.DocumentRows[allocation.CurrentPosition].WhsCode,
                            allocation.DocumentRows[allocation.CurrentPosition].ItemCode
                            );

                        // 0 means the item has no default bin in this warehouse.
                        if (binAbsEntry == 0)
                        {
                            throw new Exception(string.Format("Item \"{0}\" does not have a specified default bin", allocation.DocumentRows[allocation.CurrentPosition].ItemCode));
                        }


                        // Removes every entry with a non-negative AbsEntry, including blank
                        // entries with AbsEntry 0. Only entries with a negative AbsEntry are kept.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(
                            b => b.BinAbsEntry >= 0
                            );

                        var bin = new BinUIAllocationBins();
                        bin.BinAbsEntry = binAbsEntry;
                        // The whole picked quantity goes to the default bin. For example, quantity
                        // 10 and bin 42 give the entries 42 with 10, then one blank entry.
                        bin.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(bin);

                        // A blank entry is appended at the end, as the last, current and
                        // historical branches also do.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(
                            new BinUIAllocationBins()
                            );

                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;

                    }

                    // Same steps as the default bin branch, using the bin the item was last stored
                    // in.
                    if (selectedValue.Equals("LastBin"))
                    {
                        var binAbsEntry = ItemUtils.GetItemLastBinLocation(
                            string.Empty,
                            allocation.DocumentRows[allocation.CurrentPosition].ItemCode,
                            allocation.DocumentRows[allocation.CurrentPosition].WhsCode
                            );

                        // 0 means no earlier bin was found; the error text comes from Translation.
                        if (binAbsEntry == 0)
                        {
                            throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_BinLications_Quantity_Not_Allocated"));
                        }

                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(
                            b => b.BinAbsEntry >= 0
                            );

                        var bin = new BinUIAllocationBins();
                        bin.BinAbsEntry = binAbsEntry;
                        bin.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(bin);

                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(
                            new BinUIAllocationBins()
                            );

                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;

                    }

                    // Adds every bin that currently holds the item with zero allocated, then gives
                    // the whole quantity to entry 0.
                    if (selectedValue.Equals("CurrentBin"))
                    {
                        var binsAbsEntries = ItemUtils.GetItemCurrentBinLocation(
                            string.Empty,
                            allocation.DocumentRows[allocation.CurrentPosition].ItemCode,
                            allocation.DocumentRows[allocation.CurrentPosition].WhsCode
                            );

                        // An empty list ends the branch before the existing allocation is removed,
                        // so the previous entries stay as they were.
                        if (binsAbsEntries.Count == 0)
                        {
                            throw new Exception("No item on any bin location");
                        }


                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(
                            b => b.BinAbsEntry >= 0
                            );

                        binsAbsEntries.ForEach(
                            binAbsEntry =>
                            {
                                var bin = new BinUIAllocationBins();
                                bin.BinAbsEntry = binAbsEntry;
                                bin.Allocated = 0;
                                allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(bin);
                            }
                            );

                        // Index 0 is the first entry left after removal. That is the first
                        // returned bin only when no negative entry was kept. For example, bins 7
                        // and 12 with quantity 5 give 7 with 5, 12 with 0, then a blank entry.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated
                            = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;


                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(
                            new BinUIAllocationBins()
                            );

                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                    // Same steps as CurrentBin, with the bin list extended by historical
                    // locations.
                    if (selectedValue.Equals("CurrentAndHistorical"))
                    {
                        var binsAbsEntries = ItemUtils.GetItemCurrentAndHistoricalBinLocation(
                            string.Empty,
                            allocation.DocumentRows[allocation.CurrentPosition].ItemCode,
                            allocation.DocumentRows[allocation.CurrentPosition].WhsCode
                            );

                        // As with CurrentBin, an empty result leaves the allocation unchanged.
                        if (binsAbsEntries.Count == 0)
                        {
                            throw new Exception("No item on any bin location");
                        }


                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(
                            b => b.BinAbsEntry >= 0
                            );

                        binsAbsEntries.ForEach(
                            binAbsEntry =>
                            {
                                var bin = new BinUIAllocationBins();
                                bin.BinAbsEntry = binAbsEntry;
                                bin.Allocated = 0;
                                allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(bin);
                            }
                            );

                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated
                            = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;


                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(
                            new BinUIAllocationBins()
                            );

                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    // Runs in finally, so the button gets back its caption and options even when a
                    // branch throws.
                    ResetButton(cmb);
                }



            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Rebuilds the combo's options. Removing index 0 until the count reaches zero empties the
        /// list whatever its size. The keys added back must match the strings compared in
        /// OnComboSelectAfter, and et_DescriptionOnly shows only the translated descriptions.
        /// </summary>
        private void ResetButton(SAPbouiCOM.ButtonCombo btn)
        {
            while (btn.ValidValues.Count > 0)
            {
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }

            btn.Caption = Translation.GetTranslatedMessage("Bin_AutomaticAllocation");
            btn.ValidValues.Add("Remain", Translation.GetTranslatedMessage("Bin_Remaining"));
            btn.ValidValues.Add("DefaultBin", Translation.GetTranslatedMessage("Bin_DefaultBin"));
            btn.ValidValues.Add("LastBin", Translation.GetTranslatedMessage("Bin_LastBin"));
            btn.ValidValues.Add("CurrentBin", Translation.GetTranslatedMessage("Bin_CurrentBin"));
            btn.ValidValues.Add("CurrentAndHistorical", Translation.GetTranslatedMessage("Bin_CurrentAndHistorical"));
            btn.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
        }

        /// <summary>
        /// A link press in the bin column activates menu 1611 and then works on the form that
        /// becomes active.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ColUID == "bin")
                {
                    ConnectionHolder.Application.Menus.Item("1611").Activate();
                    SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                    // If the active form is not of type 1470000002, the handler returns before the
                    // finally block, so the event is not cancelled.
                    if (form.Type != 1470000002)
                    {
                        return;
                    }

                    try
                    {
                     

                        form.Freeze(true);
                        // The form is put in find mode before the bin code is written, so the
                        // value acts as a search value.
                        form.Mode = BoFormMode.fm_FIND_MODE;
                        BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                        ((EditText)form.Items.Item("1470000031").Specific).Value = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[itemEvent.Row - 1].BinCode;
                        // Clicking item 1470000004 runs the search with the bin code just entered.
                        form.Items.Item("1470000004").Click(BoCellClickType.ct_Regular);

                    }
                    catch(Exception ex )
                    {
                        throw;
                    }
                    finally
                    {
                        form.Freeze(false);
                        // Cancels the default link behaviour once this code has opened the bin,
                        // including when the search step throws.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // Layout changes are applied only to a visible form, using the formresizer built
                // in the constructor.
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }


            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
