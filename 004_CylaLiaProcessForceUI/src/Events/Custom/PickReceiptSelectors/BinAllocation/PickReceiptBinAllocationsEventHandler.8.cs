/*
 * Handles SAP Business One UI events for forms of type "CT_BinAllocReceipt", where the picked
 * quantities of a document row are spread over bin locations. Most handlers read the current
 * allocation model from the form through PickReceiptBinController, change it or add bins, and then
 * reload the form. Arrow picture buttons step between positions, and choose-from-list and
 * data-selector results add bins. Edits in the "Alloc" column update quantities, and the
 * automatic-allocation combo rebuilds the current picked entry's bin list. Changes generally
 * switch the form to update mode, which OnItemPressedBefore requires before item "1" triggers
 * UpdatePickLReceipt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model;
using SAPbouiCOM;
using Translation = CylaLia.Core.Translations.Translation;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{
    /// <summary>
    /// Both attributes limit the handler to the "CT_BinAllocReceipt" form type, and HandleEvent
    /// repeats the same check at runtime.
    /// </summary>
    [EnableEvent("CT_BinAllocReceipt")]
    [ApplyFilter(new string[] { "CT_BinAllocReceipt" })]
    class PickReceiptBinAllocationsEventHandler : ApplicationItemEvent
    {
        // The resize layout is loaded once, when the handler instance is created, and reused for
        // every later resize event.
        public PickReceiptBinAllocationsEventHandler()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The layout XML path is built from the process's current working directory rather
            // than a fixed location, so it depends on where the process was started.
            this.formresizer = new FormResizeInfo(System.IO.Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/PickReceiptSelectors/BinAllocations/PickReceiptBinAllocationsForm.xml"));
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool handled;
            // Returns true only when the event's form type string matches exactly; any other form
            // is left to other handlers.
            return handled = itemEvent.FormTypeEx == "CT_BinAllocReceipt";
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {

            // The after-press branches restore the normal arrow picture and call Move with NONE,
            // closing the pair opened in OnItemPressedBefore, which shows the pressed picture and
            // does the actual UP or DOWN move.
            if (itemEvent.ItemUID == "up")
            {
                ((SAPbouiCOM.PictureBox)itemEvent.CurrentForm.Items.Item("up").Specific).Picture = "UP_TRIANGLE";
                PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.NONE);
            }

            if(itemEvent.ItemUID == "down")
            {
                ((SAPbouiCOM.PictureBox)itemEvent.CurrentForm.Items.Item("down").Specific).Picture = "DOWN_TRIANGLE";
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
            var form = itemEvent.CurrentForm;
            var chooseFromEvent = itemEvent.CFL_Event;
            // Acts only when at least one row was chosen, the form is not in find mode and the
            // event came from the "CFL_Bins" list, so other choose-from-lists on the form pass
            // through untouched.
            if (chooseFromEvent != null && chooseFromEvent.SelectedObjects != null && chooseFromEvent.SelectedObjects.Rows.Count > 0 && form.Mode != BoFormMode.fm_FIND_MODE
                && chooseFromEvent.ChooseFromListUID.Equals("CFL_Bins"))
            {
                var binsToAdd = new List<int>();
                // Only the first selected row's AbsEntry is used, even if the list returned
                // several rows.
                binsToAdd.Add((int)chooseFromEvent.SelectedObjects.GetValue("AbsEntry", 0));
                // The event row is 1-based, while the controller takes a 0-based index, so matrix
                // row 3 becomes index 2.
                PickReceiptBinController.AddBins(form, binsToAdd, itemEvent.Row - 1);
            }
        }
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {

            // This overload serves the data selector that returns a list of values; an empty list
            // returns before the form is looked up.
            if (evargs.MasterFormTypeEx == "CT_BinAllocReceipt" && evargs.Values != null)
            {
                if (evargs.Values.Count == 0)
                    return;
                SAPbouiCOM.Form form;
                try
                {
                    // If the form is no longer open, the lookup throws and the selection is
                    // silently dropped.
                    form = ConnectionHolder.Application.Forms.Item(FormUID);
                }
                catch {
                    return;
                }
                try
                {
                    form.Select();
                    // The form is frozen while bins are added, and the finally block unfreezes it
                    // even when AddBins or the conversion throws; the exception itself still
                    // propagates.
                    form.Freeze(true);
                    // Each selected value must carry an "AbsEntry" convertible to int; a value
                    // that is not numeric makes Convert.ToInt32 throw.
                    var binsToAdd = evargs.Values.Select(v => Convert.ToInt32(v.Value["AbsEntry"])).ToList();
                    PickReceiptBinController.AddBins(form, binsToAdd, evargs.Row - 1);

                    // Add mode is kept as it is, and any other mode becomes update mode, which
                    // OnItemPressedBefore checks before saving on item "1".
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }

                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // This overload runs only while DataSelectorHolder holds a form UID, and only for a
            // "CT_BinAllocReceipt" form.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                var form = ConnectionHolder.Application.Forms.Item(FormUid);
                if (form.TypeEx == "CT_BinAllocReceipt")
                {
                    try
                    {
                        form.Freeze(true);
                        // SortedList keeps its keys ordered, so Keys[0] is the smallest key; only
                        // that entry's "BinCode" is written, into column 1, row 0 of "dtBinAlloc".
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            form.DataSources.DataTables.Item("dtBinAlloc").SetValue(1, 0, (string)data[data.Keys[0]]["BinCode"]);
                            var item = (form.Items.Item("mtxBins").Specific as SAPbouiCOM.Matrix);
                            // LoadFromDataSourceEx refreshes the "mtxBins" matrix from the data
                            // table just changed.
                            item.LoadFromDataSourceEx();
                        }
                        // OK mode is set even when no data was written.
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                    catch (Exception ex)
                    {
                        // Errors are shown to the user and registered instead of being rethrown.
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                        // The selector form and holder are disposed whether or not the load
                        // succeeded, which clears the FormUid that gates this handler.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // ItemChanged limits the update to cells in the "Alloc" column whose value really
            // changed; Row - 1 converts to the controller's 0-based index.
            if (itemEvent.ColUID == "Alloc" && itemEvent.ItemChanged)
            {
                PickReceiptBinController.UpdateBinAllocationQuantity(itemEvent.CurrentForm, itemEvent.Row - 1);
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Before-press shows the pressed arrow picture and moves the position;
            // OnItemPressedAfter then restores the picture.
            if (itemEvent.ItemUID == "up")
            {
                ((SAPbouiCOM.PictureBox)itemEvent.CurrentForm.Items.Item("up").Specific).Picture = "UP_TRIANGLE_PRESSED";
                PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.UP);
            }

            if (itemEvent.ItemUID == "down")
            {
                ((SAPbouiCOM.PictureBox)itemEvent.CurrentForm.Items.Item("down").Specific).Picture = "DOWN_TRIANGLE_PRESSED";
                PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.DOWN);
            }

            if (itemEvent.ItemUID == "btnClAlloc")
            {
                // "btnClAlloc" keeps every bin of the current picked entry but zeroes its
                // Allocated value, then reloads the form from the changed model.
                var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => b.Allocated = 0);
                PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            // Item "1" saves through the controller only when the form is already in update mode;
            // in other modes the press is left to the default handling.
            if ((itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE) && itemEvent.ItemUID == "1")
            {
                PickReceiptBinController.UpdatePickLReceipt(itemEvent.CurrentForm);
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // When the form closes, the controller clears the parent form's user data sources.
            PickReceiptBinController.ClearParentUDS(itemEvent.CurrentForm);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var btn = ((ButtonCombo)form.Items.Item("btnAlloc").Specific);
            // The key is trimmed before it is compared with the five keys that ResetButton
            // registers.
            var selectedItem = btn.Selected.Value.Trim();
            var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);

            // Each branch throws when no bin is found; the finally block still rebuilds the combo
            // before the exception propagates.
            try
            {
                if (selectedItem.Equals("Remain"))
                {
                    // If the first bin slot has no AbsEntry (0), no bin is chosen and nothing can
                    // be topped up.
                    if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].BinAbsEntry == 0)
                    {
                        throw new Exception("Item is not fully allocated to bin locations; bin locations are not available or quantity exceeds the maximum");
                    }
                    else
                    {
                        // The remaining quantity is added to the first bin's existing amount; for
                        // example, Allocated 4 plus RemainingQuantity 6 gives 10.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated += allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;
                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                if (selectedItem.Equals("DefaultBin"))
                {
                    // This lookup takes the warehouse before the item code, unlike the LastBin and
                    // CurrentBin lookups, which take the item first; 0 means no default bin.
                    var defaultBinAbsEntry = ItemUtils.GetDefaultItemBinLocationForWarehouse(String.Empty, allocation.DocumentRows[allocation.CurrentPosition].WhsCode, allocation.DocumentRows[allocation.CurrentPosition].ItemCode);
                    if (defaultBinAbsEntry == 0)
                    {
                        throw new Exception($"Item \"{allocation.DocumentRows[allocation.CurrentPosition].ItemCode}\" does not have a specified default bin");
                    }
                    else
                    {
                        //creating new item - if there is no bin allocation - order is important
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                        // The RemoveAll above drops every entry whose AbsEntry is 0 or more,
                        // including unset slots, so the new bin is placed first and receives the
                        // full picked Quantity, not just the remainder.
                        var newBin = new BinUIAllocationBins();
                        newBin.BinAbsEntry = defaultBinAbsEntry;
                        newBin.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(newBin);
                        // An unset entry is appended after the real bin, and every branch that
                        // rebuilds the list ends this way.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                if (selectedItem.Equals("LastBin"))
                {
                    // 0 means no last-used bin was found for this item and warehouse.
                    var lastbinAbsEntry = ItemUtils.GetItemLastBinLocation(String.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (lastbinAbsEntry == 0)
                    {
                        // The error text comes from the translation key instead of a literal.
                        throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_BinLications_Quantity_Not_Allocated"));
                    }
                    else
                    {
                        //creating new item - if there is no bin allocation - order is important
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                        var newBin = new BinUIAllocationBins();
                        newBin.BinAbsEntry = lastbinAbsEntry;
                        // As with the default bin, the last bin takes the whole picked Quantity.
                        newBin.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(newBin);
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                if (selectedItem.Equals("CurrentBin"))
                {
                    // Every bin returned gets its own entry, starting at zero; for example, bins
                    // [12, 30, 41] with Quantity 5 end as 12:5, 30:0, 41:0, followed by an unset
                    // entry.
                    var currentBinsAbsEntry = ItemUtils.GetItemCurrentBinLocation(String.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (currentBinsAbsEntry.Count == 0)
                    {
                        throw new Exception("No item on any bin location");
                    }
                    else
                    {
                        //creating new items - if there is no bin allocation - order is important
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                        currentBinsAbsEntry.ForEach(binAbsEntry =>
                       {
                           BinUIAllocationBins tmpBin = new BinUIAllocationBins();
                           tmpBin.BinAbsEntry = binAbsEntry;
                           tmpBin.Allocated = 0;
                           allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(tmpBin);
                       });
                        // Index 0 is the first returned bin only if no entry with a negative
                        // AbsEntry survived the RemoveAll, because such entries stay in front.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                if (selectedItem.Equals("CurrentAndHistorical"))
                {
                    // Same steps as CurrentBin, but the bin list also includes bins the item was
                    // in earlier.
                    var currentAndHistoricalBinsAbsEntry = ItemUtils.GetItemCurrentAndHistoricalBinLocation(String.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (currentAndHistoricalBinsAbsEntry.Count == 0)
                    {
                        throw new Exception("No item on any bin location");
                    }
                    else
                    {
                        //creating new items - if there is no bin allocation - order is important
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                        currentAndHistoricalBinsAbsEntry.ForEach(binAbsEntry =>
                        {
                            BinUIAllocationBins tmpBin = new BinUIAllocationBins();
                            tmpBin.BinAbsEntry = binAbsEntry;
                            tmpBin.Allocated = 0;
                            allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(tmpBin);
                        });
                        // The first bin in the list again takes the full picked Quantity, and the
                        // others stay at zero.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            finally
            {
                ResetButton(btn);
            }
        }

        // Removes every option by repeatedly deleting index 0, then restores the caption and the
        // five keys the combo handler compares against, so the combo acts as a fresh menu after
        // each use.
        private void ResetButton(ButtonCombo btn)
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
            // Only the translated descriptions are shown, not the keys.
            btn.ExpandType = BoExpandType.et_DescriptionOnly;
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // A link in the "bin" column opens menu "1611" and, if the active form then has type
            // 1470000002, searches it for the clicked row's bin code.
            if (itemEvent.ColUID == "bin")
            {
                ConnectionHolder.Application.Menus.Item("1611").Activate();
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                // If another form becomes active, the method returns before the try block, so the
                // event still bubbles.
                if (form.Type != 1470000002)
                {
                    return;
                }
                try
                {
                    form.Freeze(true);
                    form.Mode = BoFormMode.fm_FIND_MODE;
                    // The clicked row (1-based) selects the BinCode among the current picked
                    // entry's bin allocations, after the opened form was put into find mode.
                    var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                    ((SAPbouiCOM.EditText)form.Items.Item("1470000031").Specific).Value = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[itemEvent.Row - 1].BinCode;
                    form.Items.Item("1470000004").Click(BoCellClickType.ct_Regular);
                }
                finally
                {
                    form.Freeze(false);
                    // SetBubbleEvent(false) sits in the finally block, so the link event is
                    // stopped even if filling the search field throws.
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden.
            if (form.Visible)
            {
                this.formresizer.Resize(ref form);
            }
        }
    }
}
