/*
 * Handles SAP Business One UI events for forms of type CT_BinAllocReceipt, where the picked
 * quantity of a receipt document row is spread across bin locations. Most handlers pass the form
 * to PickReceiptBinController. Some first fetch the allocation model with GetUIAllocation and edit
 * the bin list of the current picked entry,
 * DocumentRows[CurrentPosition].Picked[PickedCurrentPosition]. They then call ReloadForm and put
 * the form in update mode. Bins come from a choose-from-list, from a data selector or from the
 * automatic-allocation button combo, and pressing button "1" in update mode writes the model back
 * through UpdatePickLReceipt. Event row numbers are 1-based and are passed on as 0-based indexes.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.UI.Tools.FolderSelector;
using CylaLia.Core.UI.Tools.ImageSelector;
using CylaLia.ProcessForce.DataAccess.API.Classes.Custom;
using CylaLia.ProcessForce.DataAccess.Custom;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.FolderSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Database;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation

{
    /// <summary>
    /// Both attributes carry the form type CT_BinAllocReceipt, the same string HandleEvent compares
    /// against.
    /// </summary>
    [EnableEvent("CT_BinAllocReceipt")]
    [ApplyFilter(new[] { "CT_BinAllocReceipt" })]
    class PickReceiptBinAllocationsEventHandler : ApplicationItemEvent
    {
        public PickReceiptBinAllocationsEventHandler()
        {
            // formresizer is built here, once per handler instance, and is later used by
            // OnFormResizeAfter to lay out the form again after a resize.
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The XML path is joined to Environment.CurrentDirectory, so the layout file is
                // found relative to the process working directory rather than to the assembly.
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/PickReceiptSelectors/BinAllocations/PickReceiptBinAllocationsForm.xml"));
            }
            catch (Exception ex)
            {
                // The empty statement and bare throw rethrow the caught exception with its
                // original stack trace; the same pattern closes every handler below and adds no
                // handling of its own.
                ;
                throw ;
            }
        }
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for the CT_BinAllocReceipt form type, so events from any other
                // form type are not taken by this handler.
                return itemEvent.FormTypeEx == "CT_BinAllocReceipt";
            }
            catch (Exception ex)
            {
                ;
                throw ;
            }
        }
        [Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // On release of the "up" arrow the normal picture is put back and Move is called
                // with Direction.NONE; the actual step up was done in OnItemPressedBefore when the
                // pressed picture was shown.
                if (itemEvent.ItemUID == "up")
                {
                    (itemEvent.CurrentForm.Items.Item("up").Specific as SAPbouiCOM.PictureBox).Picture = "UP_TRIANGLE";
                    PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.NONE);
                }

                // Same as "up": the step down happened on press, and here the image is restored
                // and Move gets Direction.NONE.
                if (itemEvent.ItemUID == "down")
                {
                    (itemEvent.CurrentForm.Items.Item("down").Specific as SAPbouiCOM.PictureBox).Picture = "DOWN_TRIANGLE";
                    PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.NONE);
                }

            }
            catch (Exception ex)
            {
                ;
                throw ;
            }
        }

        [Log]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ;
                throw ;
            }
        }
        [Log]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ;
                throw ;
            }
        }
        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                var CFL_Event = itemEvent.CFL_Event;

                // Acts only when something was chosen, the form is not in find mode and the event
                // came from CFL_Bins; any other choose-from-list on the form is ignored here.
                if (CFL_Event != null && CFL_Event.SelectedObjects != null && CFL_Event.SelectedObjects.Rows.Count > 0 && form.Mode != BoFormMode.fm_FIND_MODE && CFL_Event.ChooseFromListUID == "CFL_Bins")
                {
                    var binAbsEntrys = new List<int>();
                    // Only the first selected row is read, so choosing several bins at once adds
                    // just one of them.
                    binAbsEntrys.Add(CFL_Event.SelectedObjects.GetValue("AbsEntry", 0));
                    // itemEvent.Row is the 1-based matrix row, so a choice made on row 3 inserts
                    // at index 2.
                    PickReceiptBinController.AddBins(form, binAbsEntrys, itemEvent.Row - 1);
                }
            }
            catch (Exception ex)
            {
                ;
                throw ;
            }
        }
        [Log]
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                // Runs only for selections whose master form is this form type and that return at
                // least one value.
                if (evargs.MasterFormTypeEx == "CT_BinAllocReceipt" && evargs.Values != null)
                {
                    if (evargs.Values.Count > 0)
                    {
                        SAPbouiCOM.Form form = null;
                        try
                        {
                            // If the form with FormUID no longer exists, Forms.Item throws and the
                            // handler quietly returns without adding anything.
                            form = ConnectionHolder.Application.Forms.Item(FormUID);
                        }
                        catch { return; }
                        try
                        {

                            // The form is brought to the front and frozen so the matrix is not
                            // redrawn while the bins are added; the finally block unfreezes it
                            // even if AddBins throws.
                            form.Select();
                            form.Freeze(true);
                            // Each selected value must hold an "AbsEntry" key convertible to int;
                            // a missing key or a bad value throws out of the handler.
                            var absEntries = evargs.Values.Select(v => Convert.ToInt32(v.Value["AbsEntry"])).ToList();

                            PickReceiptBinController.AddBins(form, absEntries, evargs.Row - 1);
                            // Add mode is left alone; any other mode becomes update mode, so
                            // pressing "1" afterwards reaches the save branch in
                            // OnItemPressedBefore.
                            if (form.Mode != BoFormMode.fm_ADD_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        finally
                        {
                            form.Freeze(false);

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ;
                throw ;
            }
        }
        [Log]
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // This overload acts only while DataSelectorHolder holds a form UID, that is,
                // while a data selector is open.
                if (!String.IsNullOrEmpty(DataSelectorHolder.FormUid))
                {
                    // Forms.Item throws when no form has FormUid; that exception reaches the outer
                    // catch and is rethrown.
                    var form = ConnectionHolder.Application.Forms.Item(FormUid);
                    if (form.TypeEx == "CT_BinAllocReceipt")
                    {
                        try
                        {
                            form.Freeze(true);
                            // Only the entry with the smallest key in the sorted list is used;
                            // with keys 2 and 5, data[2]["BinCode"] is written and the rest is
                            // dropped.
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                            {
                                // The bin code goes into column 1, row 0 of the dtBinAlloc data
                                // table, and the mtxBins matrix is then reloaded from it so the
                                // new value shows.
                                form.DataSources.DataTables.Item("dtBinAlloc").SetValue(1, 0, (string)data[data.Keys[0]]["BinCode"]);
                                (form.Items.Item("mtxBins").Specific as SAPbouiCOM.Matrix).LoadFromDataSourceEx();
                            }
                            // OK mode is set even when data was empty, so nothing is marked as
                            // changed by this path.
                            form.Mode = BoFormMode.fm_OK_MODE;
                        }
                        catch (Exception ex)
                        {
                            // Errors in this block are shown to the user instead of rethrown, so
                            // the finally block still unfreezes the form and disposes the
                            // selector.
                            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        }
                        finally
                        {
                            form.Freeze(false);
                            // The selector form and its holder are disposed on every run through
                            // this branch, so a later selection starts with an empty
                            // DataSelectorHolder.FormUid.
                            DataSelectorForm.Dispose();
                            DataSelectorHolder.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ;
                throw ;
            }
        }
        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only edits in the "Alloc" column that actually changed the value trigger a
                // quantity update, for the 0-based row index of the edited row.
                if (itemEvent.ColUID == "Alloc")
                {
                    if (itemEvent.ItemChanged) PickReceiptBinController.UpdateBinAllocationQuantity(itemEvent.CurrentForm, itemEvent.Row - 1);
                }
            }
            catch (Exception ex)
            {
                ;
                throw ;
            }
        }
        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The pressed picture is shown and the move done before default handling;
                // OnItemPressedAfter later restores the normal picture.
                if (itemEvent.ItemUID == "up")
                {
                    (itemEvent.CurrentForm.Items.Item("up").Specific as SAPbouiCOM.PictureBox).Picture = "UP_TRIANGLE_PRESSED";
                    PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.UP);
                }

                if (itemEvent.ItemUID == "down")
                {
                    (itemEvent.CurrentForm.Items.Item("down").Specific as SAPbouiCOM.PictureBox).Picture = "DOWN_TRIANGLE_PRESSED";
                    PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.DOWN);
                }

                // "btnClAlloc" sets Allocated to 0 on every bin of the current picked entry but
                // keeps the bins themselves, then redraws and marks the form as changed.
                if (itemEvent.ItemUID == "btnClAlloc")
                {
                    var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => b.Allocated = 0);
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                // Button "1" saves only in update mode; since this runs in the before-event,
                // UpdatePickLReceipt is called before the form's own handling of the press.
                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE && itemEvent.ItemUID == "1")
                {
                    PickReceiptBinController.UpdatePickLReceipt(itemEvent.CurrentForm);
                }
            }
            catch (Exception ex)
            {
                ;
                throw ;
            }
        }


        [Log]
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Clearing the parent through ClearParentUDS runs on every close of this form,
                // whether or not anything was saved.
                PickReceiptBinController.ClearParentUDS(itemEvent.CurrentForm);
            }
            catch (Exception ex)
            {
                ;
                throw ;
            }
        }
        [Log]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                ButtonCombo btn = form.Items.Item("btnAlloc").Specific;
                // The chosen key is trimmed before being compared with the keys ResetButton adds.
                string selectedValue = btn.Selected.Value.Trim();
                var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                // The finally block rebuilds the combo after every choice, including one that
                // throws, so the button shows its caption and full option list again.
                try
                {
                    if (selectedValue.Equals("Remain"))
                    {
                        // "Remain" needs a real bin in the first entry; a first entry with
                        // BinAbsEntry 0, such as the blank row added by the other options, fails
                        // with this message.
                        if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].BinAbsEntry == 0)
                        {
                            throw new Exception("Item is not fully allocated to bin locations; bin locations are not available or quantity exceeds the maximum");
                        }
                        // The remaining quantity is added to whatever the first bin already holds;
                        // with 4 allocated and 6 remaining the first bin ends at 10.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated += allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;
                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }


                    if (selectedValue.Equals("DefaultBin"))
                    {
                        // This lookup takes the warehouse before the item code, while the last-bin
                        // and current-bin lookups take the item code first.
                        int defaultItemBinLocationAbsEntry =ItemUtils.GetDefaultItemBinLocationForWarehouse(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].WhsCode, allocation.DocumentRows[allocation.CurrentPosition].ItemCode);
                        // A result of 0 means the item has no default bin for this warehouse.
                        if (defaultItemBinLocationAbsEntry == 0)
                        {
                            throw new Exception(String.Format("Item \"{0}\" does not have a specified default bin", allocation.DocumentRows[allocation.CurrentPosition].ItemCode));
                        }
                        // RemoveAll drops every entry whose BinAbsEntry is 0 or more, blank rows
                        // included; only entries with negative values stay in the list.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                        var defaultBinAllocation = new BinUIAllocationBins();
                        defaultBinAllocation.BinAbsEntry = defaultItemBinLocationAbsEntry;
                        // The default bin gets the full picked Quantity, not just the remaining
                        // amount, replacing all earlier allocations.
                        defaultBinAllocation.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(defaultBinAllocation);
                        // A blank entry is appended after the real bin so the matrix offers an
                        // empty row for the user to add another bin.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins()); //add empty row
                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    if (selectedValue.Equals("LastBin"))
                    {
                        int lastBinLocationAbsEntry =ItemUtils.GetItemLastBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                        // A result of 0 means no last bin is known for this item and warehouse.
                        if (lastBinLocationAbsEntry == 0)
                        {
                            throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_BinLications_Quantity_Not_Allocated"));
                        }
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                        var binAllocation = new BinUIAllocationBins();
                        binAllocation.BinAbsEntry = lastBinLocationAbsEntry;
                        // As with the default bin, the whole Quantity goes to the single last bin.
                        binAllocation.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(binAllocation);
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins()); //add empty row
                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    if (selectedValue.Equals("CurrentBin"))
                    {
                        // The lookup returns bin AbsEntry values; an empty list stops the option
                        // with an error before anything is removed.
                        var binLocations =ItemUtils.GetItemCurrentBinLocation(string.Empty,allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                        if (binLocations.Count == 0)
                        {
                            throw new Exception("No item on any bin location");
                        }
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                        // Every current bin is added with 0 allocated, in the order the lookup
                        // returned them.
                        binLocations.ForEach(binAbsEntry =>
                        {
                            var binAllocation = new BinUIAllocationBins();
                            binAllocation.BinAbsEntry = binAbsEntry;
                            binAllocation.Allocated = 0;
                            allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(binAllocation);
                        });
                        // Index 0 gets the full Quantity; when nothing survived the removal, bins
                        // [12, 15] and Quantity 8 give 12 at 8, 15 at 0, then the blank row.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins()); //add empty row
                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    // Works like "CurrentBin" but the lookup also returns bins the item was in
                    // before, so more entries may be listed, all but the first at 0.
                    if (selectedValue.Equals("CurrentAndHistorical"))
                    {
                        var binLocations =ItemUtils.GetItemCurrentAndHistoricalBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                        if (binLocations.Count == 0)
                        {
                            throw new Exception("No item on any bin location");
                        }
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                        binLocations.ForEach(binAbsEntry =>
                        {
                            var binAllocation = new BinUIAllocationBins();
                            binAllocation.BinAbsEntry = binAbsEntry;
                            binAllocation.Allocated = 0;
                            allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(binAllocation);
                        });
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins()); //add empty row
                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    ResetButton(btn);
                }
            }
            catch (Exception ex)
            {
                ;
                throw ;
            }
        }

        // Rebuilds the combo from scratch: removes entry 0 until the list is empty, then adds the
        // five keys OnComboSelectAfter compares against, with translated descriptions.
        void ResetButton(SAPbouiCOM.ButtonCombo btn)
        {
            while (btn.ValidValues.Count != 0)
            {
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            btn.Caption = Translation.GetTranslatedMessage("Bin_AutomaticAllocation");
            btn.ValidValues.Add("Remain", Translation.GetTranslatedMessage("Bin_Remaining"));
            btn.ValidValues.Add("DefaultBin", Translation.GetTranslatedMessage("Bin_DefaultBin"));
            btn.ValidValues.Add("LastBin", Translation.GetTranslatedMessage("Bin_LastBin"));
            btn.ValidValues.Add("CurrentBin", Translation.GetTranslatedMessage("Bin_CurrentBin"));
            btn.ValidValues.Add("CurrentAndHistorical", Translation.GetTranslatedMessage("Bin_CurrentAndHistorical"));
            // Only descriptions are shown in the drop-down, so the user sees translated texts
            // while the handler receives the keys.
            btn.ExpandType = BoExpandType.et_DescriptionOnly;
        }

        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the link arrow of the "bin" column is handled; links in other columns keep
                // their default behaviour.
                if ((itemEvent.ColUID == "bin"))
                {
                    // Menu 1611 is activated and the form it leaves active is used; if that form
                    // is not of type 1470000002 the handler returns before the try block, so
                    // bubbling is not stopped.
                    ConnectionHolder.Application.Menus.Item("1611").Activate();
                    SAPbouiCOM.Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
                    if (oForm.Type != 1470000002)
                    {
                        return;
                    }
                    try
                    {
                        oForm.Freeze(true);
                        // The opened form is switched to find mode so that the bin code written
                        // next acts as a search value.
                        oForm.Mode = BoFormMode.fm_FIND_MODE;
                        var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                        ((SAPbouiCOM.EditText)oForm.Items.Item("1470000031").Specific).Value = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[itemEvent.Row - 1].BinCode;
                        // Clicking item 1470000004 runs the search with the bin code just entered.
                        oForm.Items.Item("1470000004").Click(BoCellClickType.ct_Regular);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                        // Bubbling is turned off after the opened form is filled, so the default
                        // link action does not run as well.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                ;
                throw ;
            }
        }


        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // Resizing runs only for a visible form, so a resize raised while the form is
                // hidden changes no layout.
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
            }
            catch (Exception ex)
            {
                ;
                throw ;
            }
        }
    }
}
