/*
 * Handles the item events of the CT_BinAllocReceipt form, where picked receipt quantities are
 * allocated to bin locations, and turns them into calls on PickReceiptBinController. Most handlers
 * read the allocation from the form with GetUIAllocation and change the bin list of the current
 * picked entry in memory. They then push it back with ReloadForm and set update mode so the change
 * must be saved. The up/down pictures move between entries, choose-from-list and the data selector
 * add bins, and pressing item "1" in update mode writes the allocation back through
 * UpdatePickLReceipt.
 */
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{
    /// <summary>
    /// The attributes and HandleEvent name the same form type string, so a change to the form type
    /// must be made in all three places.
    /// </summary>
    [EnableEvent("CT_BinAllocReceipt")]
    [ApplyFilter(new string[] { "CT_BinAllocReceipt" })]
    class PickReceiptBinAllocationsEventHandler : ApplicationItemEvent
    {
        public PickReceiptBinAllocationsEventHandler()
        {
            // Resize info is built once per handler instance, not per form, and is shared by every
            // open form of this type.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The path is built from the process's current directory, so the form XML is found
            // only when the add-on runs with that directory set to its install folder.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/PickReceiptSelectors/BinAllocations/PickReceiptBinAllocationsForm.xml"));
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only events from the bin allocation form pass; events from other forms are not
            // handled here.
            return itemEvent.FormTypeEx == "CT_BinAllocReceipt";
        }

        // The move itself happens in OnItemPressedBefore with UP or DOWN. This after-press handler
        // only restores the normal picture and calls Move with Direction.NONE, giving a
        // press-and-release look.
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

        // Limits CFL_Bins to bins of the warehouse in tbxWhsCode; when that box is empty the
        // list's conditions are left unchanged.
        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            IChooseFromListEvent cflEvent = null;
            Items formItems = null;
            EditText WHTxb = null;
            ChooseFromList cfl = null;
         
            try
            {
                // The locals start as null so the finally block can release whichever COM objects
                // were obtained before any lookup failed.
                cflEvent = (IChooseFromListEvent)itemEvent.CFL_Event;
                formItems = form.Items;
                WHTxb = formItems.Item("tbxWhsCode").Specific as EditText;
                // CFL_Bins is fetched before the UID check, so it must exist on the form even when
                // a different list raised the event.
                cfl = form.ChooseFromLists.Item("CFL_Bins");

                if (cflEvent.ChooseFromListUID == "CFL_Bins")
                {
                    String WhsCode = WHTxb.Value.Trim();
                    if (!String.IsNullOrEmpty(WhsCode))
                    {
                        // A new Conditions collection is created from its COM class id. It gets a
                        // single condition, WhsCode equal to the trimmed warehouse code, so " 01 "
                        // in the box becomes "01".
                        Conditions CFLConds = (Conditions)Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));
                        SAPbouiCOM.Condition CFLCond = CFLConds.Add();
                        CFLCond.Alias = "WhsCode";
                        CFLCond.Operation = BoConditionOperation.co_EQUAL;
                        CFLCond.CondVal = WhsCode;
                        cfl.SetConditions(CFLConds);
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { cfl, WHTxb, formItems, cflEvent });
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
          
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.IChooseFromListEvent cflEvent = (SAPbouiCOM.IChooseFromListEvent)itemEvent.CFL_Event;
            // Nothing happens without a selection, in find mode, or for any list other than
            // CFL_Bins.
            if (cflEvent != null && cflEvent.SelectedObjects!=null&& cflEvent.SelectedObjects.Rows.Count > 0 && form.Mode != BoFormMode.fm_FIND_MODE && cflEvent.ChooseFromListUID == "CFL_Bins")
            {
                List<int> newBins = new List<int>();
                // Only the first selected row is read, so a multi-row selection adds one bin.
                newBins.Add(cflEvent.SelectedObjects.GetValue("AbsEntry", 0));
                // itemEvent.Row is the 1-based matrix row and the controller takes a 0-based
                // index, so row 3 becomes index 2.
                PickReceiptBinController.AddBins(form, newBins, itemEvent.Row - 1);
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // An empty Values list falls through and does nothing.
            if (evargs.MasterFormTypeEx == "CT_BinAllocReceipt" && evargs.Values!=null)
            {
                if(evargs.Values.Count==0) { }
                else
                {
                    SAPbouiCOM.Form form;
                    try
                    {
                        // If the form was closed before the selection came back, the lookup throws
                        // and the handler returns silently.
                        form = ConnectionHolder.Application.Forms.Item(FormUID);
                    }
                    catch
                    {
                        return;
                    }

                    try
                    {
                        form.Select();
                        // Freeze is undone in the finally block, so the form is unfrozen even when
                        // the conversion or AddBins throws.
                        form.Freeze(true);
                        // Each selected entry's AbsEntry is converted to int; a non-numeric value
                        // makes Convert.ToInt32 throw before any bin is added.
                        List<int> newBins = evargs.Values.Select(v => Convert.ToInt32(v.Value["AbsEntry"])).ToList();
                        PickReceiptBinController.AddBins(form, newBins, evargs.Row - 1);
                        // Add mode is kept, any other mode becomes update mode, as in the other
                        // overload.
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

        public override void OnDataSelectionAfter(String FormUid, SortedList<int, Dictionary<String, Object>> data)
        {
            // Runs only while DataSelectorHolder holds a form uid; the form lookup sits outside
            // the try, so a missing form throws to the caller.
            if(!String.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                if (form.TypeEx == "CT_BinAllocReceipt")
                {
                    try
                    {
                        form.Freeze(true);
                        // SortedList orders its keys, so data.Keys[0] is the entry with the
                        // smallest key. The check skips both an empty list and an empty first
                        // dictionary.
                        if(data.Count>0 && data[data.Keys[0]].Count > 0)
                        {
                            // Only the first entry's BinCode is written, into column 1 of row 0 of
                            // dtBinAlloc, and the matrix is then reloaded from that table.
                            form.DataSources.DataTables.Item("dtBinAlloc").SetValue(1, 0, (string)data[data.Keys[0]]["BinCode"]);
                            (form.Items.Item("mtxBins").Specific as SAPbouiCOM.Matrix).LoadFromDataSourceEx();
                            // Add mode is kept as it is. Any other mode becomes update mode, so the
                            // change is saved when the form is confirmed.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    catch(Exception e)
                    {
                        // Errors are shown to the user and not rethrown, so the finally block
                        // still runs.
                        ExceptionHandler.RegisterErrorAndDisplay(e.Message,true,e);
                    }
                    finally
                    {
                        form.Freeze(false);

                        // The selector form and holder are disposed whether or not the write
                        // succeeded, so the next selection starts from an empty holder.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only a changed value in the Alloc column triggers a recalculation; the 1-based row
            // is passed as a 0-based index.
            if (itemEvent.ColUID == "Alloc" && itemEvent.ItemChanged)
                PickReceiptBinController.UpdateBinAllocationQuantity(itemEvent.CurrentForm, itemEvent.Row - 1);
        }

        public override void OnItemPressedBefore(String FormUID, ref PItemEvent itemEvent)
        {
            // Before the press the pressed picture is shown and the move is done;
            // OnItemPressedAfter restores the picture.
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
                // Clears the allocation by setting Allocated to 0 on every bin of the current
                // picked entry; the bins themselves stay in the list.
                allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => { b.Allocated = 0; });
                PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            // The allocation is written back only when the form is in update mode, before the
            // press of item "1" is processed; in other modes nothing is written.
            if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE && itemEvent.ItemUID == "1")
            {
                PickReceiptBinController.UpdatePickLReceipt(itemEvent.CurrentForm);
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // After the form closes, the parent's data sources are cleared through the controller.
            PickReceiptBinController.ClearParentUDS(itemEvent.CurrentForm);
        }

        public override void OnComboSelectAfter(String FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // The combo's selected value picks the automatic allocation rule; every rule targets
            // DocumentRows[CurrentPosition].Picked[PickedCurrentPosition].
            ButtonCombo btn = form.Items.Item("btnAlloc").Specific;

            String selection = btn.Selected.Value.Trim();
            // The allocation is read before the try, so a failure here skips ResetButton.
            BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);

            // Exceptions thrown by the rules are not caught here and reach the caller; the finally
            // block still rebuilds the combo.
            try
            {
                if (selection.Equals("Remain"))
                {
                    // A first bin with AbsEntry 0 is not a real bin location, so the remaining
                    // quantity has nowhere to go.
                    if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].BinAbsEntry == 0)
                        throw new Exception("Item is not fully allocated to bin locations; bin locations are not available or quantity exceeds the maximum");

                    // The remainder is added to what the first bin already holds: Allocated 4 with
                    // RemainingQuantity 6 gives 10.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated
                        += allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;
                        

                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                if (selection.Equals("DefaultBin"))
                {
                    // This lookup takes the warehouse before the item; the last, current and
                    // historical lookups below take the item first.
                    int defBinAbsEntry = ItemUtils.GetDefaultItemBinLocationForWarehouse(String.Empty, allocation.DocumentRows[allocation.CurrentPosition].WhsCode,
                        allocation.DocumentRows[allocation.CurrentPosition].ItemCode);

                    if (defBinAbsEntry == 0)
                        throw new Exception(String.Format("Item \"{0}\" does not have a specified default bin", allocation.DocumentRows[allocation.CurrentPosition].ItemCode));

                    // Removes every entry with a non-negative AbsEntry, which drops all existing
                    // bins before the default bin is added.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => { return b.BinAbsEntry >= 0; });

                    BinUIAllocationBins defBin = new BinUIAllocationBins();
                    defBin.BinAbsEntry = defBinAbsEntry;
                    // The default bin receives the whole picked quantity.
                    defBin.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(defBin);
                    // An empty entry is appended after the real bins, as in the LastBin,
                    // CurrentBin and CurrentAndHistorical rules.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                if (selection.Equals("LastBin"))
                {
                    int binAbsEntry = ItemUtils.GetItemLastBinLocation(String.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);

                    // A result of 0 means no last bin was found; the message is taken from the
                    // translations.
                    if (binAbsEntry == 0)
                        throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_BinLications_Quantity_Not_Allocated"));

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => { return b.BinAbsEntry >= 0; });

                    BinUIAllocationBins defBin = new BinUIAllocationBins();
                    defBin.BinAbsEntry = binAbsEntry;
                    defBin.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(defBin);
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                if (selection.Equals("CurrentBin"))
                {
                    // Each returned bin is added with 0, and then the first one in the returned
                    // order gets the whole quantity.
                    List<int> absEntryList = ItemUtils.GetItemCurrentBinLocation(String.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode,
                        allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (absEntryList.Count == 0)
                        throw new Exception("No item on any bin location");

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => { return b.BinAbsEntry >= 0; });

                    absEntryList.ForEach(binAbsEntry =>
                        {
                            BinUIAllocationBins defBin = new BinUIAllocationBins();
                            defBin.BinAbsEntry = binAbsEntry;
                            defBin.Allocated = 0;
                            allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(defBin);
                        });

                    // Example: bins [12, 15] with Quantity 8 give 12 → 8, 15 → 0, followed by the
                    // empty entry.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                if (selection.Equals("CurrentAndHistorical"))
                {
                    // Same steps as CurrentBin, but the lookup also returns bins the item was
                    // stored in before.
                    List<int> absEntryList = ItemUtils.GetItemCurrentAndHistoricalBinLocation(String.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode,
                        allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (absEntryList.Count == 0)
                        throw new Exception("No item on any bin location");

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => { return b.BinAbsEntry >= 0; });

                    absEntryList.ForEach(binAbsEntry =>
                    {
                        BinUIAllocationBins defBin = new BinUIAllocationBins();
                        defBin.BinAbsEntry = binAbsEntry;
                        defBin.Allocated = 0;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(defBin);
                    });

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            finally
            {
                // The combo is rebuilt whether the rule succeeded or threw, so it always shows its
                // caption and choices again.
                ResetButton(btn);
            }
        }

        private void ResetButton(ButtonCombo btn)
        {
            // Removing index 0 repeatedly empties the list, since the remaining values shift down
            // after each removal.
            while (btn.ValidValues.Count != 0)
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);

            btn.Caption = Translation.GetTranslatedMessage("Bin_AutomaticAllocation");
            // These values must match the strings compared in OnComboSelectAfter; a new rule needs
            // an entry here and a branch there.
            btn.ValidValues.Add("Remain", Translation.GetTranslatedMessage("Bin_Remaining"));
            btn.ValidValues.Add("DefaultBin", Translation.GetTranslatedMessage("Bin_DefaultBin"));
            btn.ValidValues.Add("LastBin", Translation.GetTranslatedMessage("Bin_LastBin"));
            btn.ValidValues.Add("CurrentBin", Translation.GetTranslatedMessage("Bin_CurrentBin"));
            btn.ValidValues.Add("CurrentAndHistorical", Translation.GetTranslatedMessage("Bin_CurrentAndHistorical"));
            // Description-only expansion shows the translated descriptions in the dropdown.
            btn.ExpandType = BoExpandType.et_DescriptionOnly;
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // A link in the bin column opens menu 1611 and, if the form that becomes active has
            // type 1470000002, searches it for the clicked bin.
            if (itemEvent.ColUID == "bin")
            {
                ConnectionHolder.Application.Menus.Item("1611").Activate();
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                if (form.Type == 1470000002)
                {
                    try
                    {
                        form.Freeze(true);
                        // The form is switched to find mode before the bin code is entered and
                        // item 1470000004 is clicked.
                        form.Mode = BoFormMode.fm_FIND_MODE;
                        var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                        (form.Items.Item("1470000031").Specific as EditText).Value = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[itemEvent.Row - 1].BinCode;
                        form.Items.Item("1470000004").Click(BoCellClickType.ct_Regular);
                    }
                    finally
                    {
                        form.Freeze(false);
                        // The default link action is cancelled only when the expected form type
                        // opened; otherwise it goes ahead after the menu is activated.
                        SetBubbleEvent(false);
                    }
                }
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden.
            if (form.Visible)
                formresizer.Resize(ref form);
        }
    }
}
