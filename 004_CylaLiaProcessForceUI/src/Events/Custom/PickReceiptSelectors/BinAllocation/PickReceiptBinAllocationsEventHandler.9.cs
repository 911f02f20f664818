/*
 * Handles SAP Business One item events for forms of type CT_BinAllocReceipt, where the quantity of
 * a picked receipt row is split across bin locations. Most handlers get a BinUIAllocation from
 * PickReceiptBinController and change the bin list of the entry at
 * DocumentRows[CurrentPosition].Picked[PickedCurrentPosition]. They then call ReloadForm and set
 * update mode. Pressing item "1" while the form is in update mode passes the allocation to
 * UpdatePickLReceipt. The up and down pictures move between entries on press-before and go back to
 * their normal image on press-after. Bins come in from a choose-from-list, a data selector or the
 * automatic-allocation button combo.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{
    /// <summary>
    /// The same form type string is checked again in HandleEvent and in both data selection
    /// handlers, so a rename has to change every copy.
    /// </summary>
    [EnableEvent("CT_BinAllocReceipt")]
    [ApplyFilter("CT_BinAllocReceipt")]
    class PickReceiptBinAllocationsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Resize information is loaded once, when the handler is built, and reused by every resize
        /// event.
        /// </summary>
        public PickReceiptBinAllocationsEventHandler()
        {

            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {

            // The XML path is resolved against the process's current working directory at
            // construction time, not against the assembly's folder.
            formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/PickReceiptSelectors/BinAllocations/PickReceiptBinAllocationsForm.xml"));

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from the bin allocation form are handled, even though the base class may
            // deliver events from other forms.
            return itemEvent.FormTypeEx == "CT_BinAllocReceipt";
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {



            // The after-press half of the up and down buttons puts back the normal image and calls
            // Move with Direction.NONE. The real move happens earlier, in OnItemPressedBefore.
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
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            ChooseFromListEvent ccflEvent = itemEvent.CFL_Event;

            // Nothing happens when there is no event or no selection, when the selection has no
            // rows, when the form is in find mode, or when the event came from a list other than
            // CFL_Bins.
            if (ccflEvent == null || ccflEvent.SelectedObjects == null || ccflEvent.SelectedObjects.Rows.Count < 1 || form.Mode == BoFormMode.fm_FIND_MODE || ccflEvent.ChooseFromListUID != "CFL_Bins")
                return;
            List<int> values = new List<int>();
            // Only the first selected row's AbsEntry is used, even when the list returned several
            // rows.
            values.Add(ccflEvent.SelectedObjects.GetValue("AbsEntry", 0));
            // Matrix rows are 1-based and the controller expects a 0-based index, so clicking row
            // 3 passes 2.
            PickReceiptBinController.AddBins(form, values, (itemEvent.Row - 1));

        }

        /// <summary>
        /// Used when bins are picked through the data selector; unlike the choose-from-list path,
        /// every selected value is passed on.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs.MasterFormTypeEx == "CT_BinAllocReceipt" && evargs.Values != null)
            {
                // An empty selection leaves the form and its mode unchanged.
                if (evargs.Values.Count == 0)
                    return;

                SAPbouiCOM.Form sapForm;
                // If the form can no longer be found by its UID, the selection is dropped silently
                // instead of raising an error.
                try
                {
                    sapForm = ConnectionHolder.Application.Forms.Item(FormUID);
                }
                catch
                {
                    return;
                }

                try
                {
                    sapForm.Select();
                    // The form is frozen while rows are added, and the finally block unfreezes it
                    // even when AddBins throws.
                    sapForm.Freeze(true);
                    // Each selected value's AbsEntry is converted to an int, keeping the selection
                    // order; for example, two selected bins 5 and 9 give [5, 9].
                    List<int> binList = (from v in evargs.Values
                                         select Convert.ToInt32(v.Value["AbsEntry"])).ToList();
                    PickReceiptBinController.AddBins(sapForm, binList, (evargs.Row - 1));

                    // A form in add mode stays in add mode; any other mode becomes update mode so
                    // the new bins are saved on confirm.
                    if (sapForm.Mode != BoFormMode.fm_ADD_MODE)
                        sapForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    sapForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// This overload takes the selector result as rows keyed by int and writes only a bin code
        /// back into the form's data table.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {

            // The handler acts only while a data selector form UID is recorded.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                if (form.TypeEx == "CT_BinAllocReceipt")
                {
                    try
                    {
                        form.Freeze(true);
                        // Only the first row in key order is read; with keys {4, 7}, the value
                        // comes from data[4]["BinCode"]. The inner dictionary must also be
                        // non-empty.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            // The bin code goes into column index 1, row 0 of dtBinAlloc, and the
                            // matrix is then reloaded from that table.
                            form.DataSources.DataTables.Item("dtBinAlloc").SetValue(1, 0, data[data.Keys[0]]["BinCode"]);
                            (form.Items.Item("mtxBins").Specific as SAPbouiCOM.Matrix).LoadFromDataSourceEx();
                            // The form is set to update mode so the chosen bin is saved on confirm.
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        else
                            // The form is put back into OK mode when no data came back.
                            form.Mode = BoFormMode.fm_OK_MODE;
                    }
                    catch (Exception ex)
                    {
                        // Errors are registered and shown to the user instead of being rethrown,
                        // so the finally block still runs its cleanup.
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // The selector form and its holder are disposed whether or not the update
                        // succeeded.
                        form.Freeze(false);
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
        }


        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only an edit that really changed a value in the Alloc column recalculates
            // quantities, using the same 1-based to 0-based row shift.
            if (itemEvent.ColUID == "Alloc" && itemEvent.ItemChanged)
            {
                PickReceiptBinController.UpdateBinAllocationQuantity(itemEvent.CurrentForm, (itemEvent.Row - 1));

            }
        }

        /// <summary>
        /// Runs before SAP processes the press, so moves, clearing and saving all happen ahead of
        /// the form's own handling of the button.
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

            // Clearing sets Allocated to 0 on every bin of the current picked entry but keeps the
            // bin rows themselves.
            if (itemEvent.ItemUID == "btnClAlloc")
            {
                BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => b.Allocated = 0);
                PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                //UPDATE_MODE
                itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }

            // The save check reads the mode as it is before the press. Edits made earlier through
            // the other handlers must already have set update mode for item "1" to save.
            if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE && itemEvent.ItemUID == "1")
            {
                PickReceiptBinController.UpdatePickLReceipt(itemEvent.CurrentForm);
            }
        }

        /// <summary>
        /// After the form closes, the controller clears the parent form's user data sources through
        /// the closed form's reference.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            PickReceiptBinController.ClearParentUDS(itemEvent.CurrentForm);
        }


        /// <summary>
        /// Each value chosen in the automatic-allocation combo rebuilds or adjusts the bin list of
        /// the current picked entry.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {

            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            ButtonCombo btn = form.Items.Item("btnAlloc").Specific;
            var selectedValue = btn.Selected.Value.Trim();

            BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
            // The finally block restores the combo's caption and options even when a branch
            // throws; the exception still goes on to the caller.
            try
            {
                if (selectedValue.Equals("Remain"))
                {

                    // Remain needs a real bin in the first slot, meaning a non-zero BinAbsEntry.
                    // It then adds the remaining quantity there; for example, Allocated 2 with
                    // RemainingQuantity 3 gives 5.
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
                    // This helper takes the warehouse before the item code, while the last-bin and
                    // current-bin helpers below take the item code first.
                    var binAbsEntry = ItemUtils.GetDefaultItemBinLocationForWarehouse(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].WhsCode, allocation.DocumentRows[allocation.CurrentPosition].ItemCode);
                    if (binAbsEntry == 0)
                    {
                        throw new Exception($"Item \"{allocation.DocumentRows[allocation.CurrentPosition].ItemCode}\" does not have a specified default bin");
                    }
                    // RemoveAll drops every entry with a non-negative BinAbsEntry, so only entries
                    // with a negative BinAbsEntry are kept.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                    BinUIAllocationBins alloc = new BinUIAllocationBins();
                    alloc.BinAbsEntry = binAbsEntry;
                    // The single default bin gets the entry's full Quantity, not just the quantity
                    // still remaining.
                    alloc.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(alloc);
                    //add empty row
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    //UPDATE_MODE
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                if (selectedValue.Equals("LastBin"))
                {

                    // Works like DefaultBin, but uses the last bin the item was in, and a zero
                    // result gives a translated error.
                    var binAbsEntry = ItemUtils.GetItemLastBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (binAbsEntry == 0)
                    {
                        throw new Exception(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BinLications_Quantity_Not_Allocated"));
                    }
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                    BinUIAllocationBins alloc = new BinUIAllocationBins();
                    alloc.BinAbsEntry = binAbsEntry;
                    alloc.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(alloc);
                    //add empty row
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    //UPDATE_MODE
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;

                }
                if (selectedValue.Equals("CurrentBin"))
                {
                    // Every bin currently holding the item is added with 0 allocated, in the order
                    // the helper returns them.
                    var binsList = ItemUtils.GetItemCurrentBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (binsList.Count == 0)
                    {
                        throw new Exception("No item on any bin location");
                    }

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);

                    binsList.ForEach(binAbsEntry =>
                    {
                        BinUIAllocationBins alloc = new BinUIAllocationBins();
                        alloc.BinAbsEntry = binAbsEntry;
                        alloc.Allocated = 0;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(alloc);
                    });

                    // The first slot gets the whole Quantity; bins [12, 40] end up as 12 with the
                    // full Quantity, 40 with 0, and then a blank row. Any entry with a negative
                    // BinAbsEntry kept by RemoveAll would sit at index 0 instead.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    //add empty row
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    //UPDATE_MODE

                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;

                }


                if (selectedValue.Equals("CurrentAndHistorical"))
                {
                    // Same as CurrentBin, but the candidate bins also include ones that held the
                    // item in the past.
                    var binsList = ItemUtils.GetItemCurrentAndHistoricalBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (binsList.Count == 0)
                    {
                        throw new Exception("No item on any bin location");
                    }

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);

                    binsList.ForEach(binAbsEntry =>
                    {
                        BinUIAllocationBins alloc = new BinUIAllocationBins();
                        alloc.BinAbsEntry = binAbsEntry;
                        alloc.Allocated = 0;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(alloc);
                    });

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    //add empty row
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    //UPDATE_MODE

                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;

                }
            }
            finally
            {
                ResetButton(btn);
            }
        }

        /// <summary>
        /// Rebuilds the combo after each choice: removes options at index 0 until none are left,
        /// sets the translated caption again and adds the five choices back.
        /// </summary>
        private void ResetButton(ButtonCombo btn)
        {
            //while loop to clear all ValidValues and index
            while (btn.ValidValues.Count != 0)
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            //SetCaption
            btn.Caption = Core.Translations.Translation.GetTranslatedMessage("Bin_AutomaticAllocation");
            //add valid values
            btn.ValidValues.Add("Remain", Core.Translations.Translation.GetTranslatedMessage("Bin_Remaining"));
            btn.ValidValues.Add("DefaultBin", Core.Translations.Translation.GetTranslatedMessage("Bin_DefaultBin"));
            btn.ValidValues.Add("LastBin", Core.Translations.Translation.GetTranslatedMessage("Bin_LastBin"));
            btn.ValidValues.Add("CurrentBin", Core.Translations.Translation.GetTranslatedMessage("Bin_CurrentBin"));
            btn.ValidValues.Add("CurrentAndHistorical", Core.Translations.Translation.GetTranslatedMessage("Bin_CurrentAndHistorical"));
            // With description-only display, the dropdown shows the translated labels, while the
            // handler compares the stored keys such as "Remain".
            btn.ExpandType = BoExpandType.et_DescriptionOnly;

        }




        /// <summary>
        /// A link in the bin column opens menu 1611 and, on the expected form type, looks up the
        /// linked bin by its code.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "bin")
            {
                ConnectionHolder.Application.Menus.Item("1611").Activate();
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;

                // When another form type becomes active, the method returns before the try block,
                // so SetBubbleEvent is never called.
                if (form.Type != 1470000002)
                    return;

                try
                {

                    form.Freeze(true);
                    form.Mode = BoFormMode.fm_FIND_MODE;
                    BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                    ((EditText)form.Items.Item("1470000031").Specific).Value = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[itemEvent.Row - 1].BinCode;
                    form.Items.Item("1470000004").Click();
                }
                finally
                {
                    form.Freeze(false);
                    // Bubbling is turned off after the lookup so that SAP does not also run its
                    // own handling of the link.
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden.
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }


        }



    }
}
