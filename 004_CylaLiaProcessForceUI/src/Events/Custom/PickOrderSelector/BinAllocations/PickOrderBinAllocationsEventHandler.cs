/*
 * Handles the SAP Business One item events of the pick-order bin allocation form, whose form type
 * is "POBinAlloc". User actions are passed to PickOrderBinController, which builds and reloads the
 * allocation model (document rows, their picked entries and each entry's bin allocations) from the
 * form. The arrow pictures step through rows, and the bin choose-from-list is replaced by a data
 * selector listing the bins of the current row's warehouse. The automatic-allocation button combo
 * fills the Allocated quantities of the current picked entry in one of several orders. Handlers
 * that change allocations call ReloadForm and set update mode, so pressing item "1" then writes
 * the changes back through UpdatePickOrder.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Resources.PickAndPack;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations.Model;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.UI;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.BinAllocations
{
    /// <summary>
    /// Both attributes name the same form type that HandleEvent compares against.
    /// </summary>
    [EnableEvent("POBinAlloc")]
    [ApplyFilter("POBinAlloc")]
    class PickOrderBinAllocationsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The resize layout is loaded once, when the handler is constructed, and is not reloaded
        /// per event.
        /// </summary>
        public PickOrderBinAllocationsEventHandler()
        {
            this.InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {

           // The path is relative to the process working directory, so the layout file has to
           // exist under that folder at run time. OnFormResizeAfter uses the resulting
           // formresizer.
           formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Path.Combine(Environment.CurrentDirectory,"UI/Forms/Custom/PickOrderSelector/BinAllocation/DORBEFEN_POBinAlloc.xml"));
          
        }
        /// <summary>
        /// Only events whose form type is exactly "POBinAlloc" reach the handlers below.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "POBinAlloc";
        }

        /// <summary>
        /// Restores the normal arrow image after the press. OnItemPressedBefore switches it to the
        /// pressed image and performs the move.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "up")
            {
                (itemEvent.CurrentForm.Items.Item("up").Specific as SAPbouiCOM.PictureBox).Picture = "UP_TRIANGLE";

            }
            if (itemEvent.ItemUID == "down")
            {
                (itemEvent.CurrentForm.Items.Item("down").Specific as SAPbouiCOM.PictureBox).Picture =
                    "DOWN_TRIANGLE";
            }

        }
        /// <summary>
        /// Clicks need no work after the event.
        /// </summary>
        public override void OnClickAfter(String FormUID, ref PItemEvent itemEvent)
        {
         
        }
        /// <summary>
        /// Intercepts only the "CFL_Bins" list. All other choose-from-lists keep their standard
        /// behaviour.
        /// </summary>
        public override void OnChooseFromListBefore(String FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_Bins")
            {
                // The data selector reports back to this form by its UID, which arrives in
                // OnDataSelectionAfter.
                DataSelectorForm.FormUid = FormUID;
                BinUIAllocation AllocationTable = PickOrderBinController.GetUIAllocation(itemEvent.CurrentForm);
                // The bin query resource is formatted with the warehouse of the current row's
                // first picked entry. The current row therefore needs at least one picked entry,
                // or the index throws.
                DataSelectorForm.DataTable = string.Format(PickAndPackResourceManager.GetResurce("BinSelector"), AllocationTable.DocumentRows[AllocationTable.CurrentPosition].Picked[0].WhsCode);
                DataSelectorForm.Title = "Bins";
                // These captions match the AbsEntry column that OnDataSelectionAfter reads from
                // the selection.
                DataSelectorForm.GridCaptions = new string[] { "AbsEntry", "BinCode" };
                DataSelectorForm.OpenForm(itemEvent.CFL_Event.ChooseFromListUID, itemEvent, true);
                // Cancelling the bubble keeps the standard choose-from-list window from opening in
                // addition to the selector.
                this.SetBubbleEvent(false);
            }

          

        }
        /// <summary>
        /// Receives the result of the bin data selector. Events for other master form types, a null
        /// value list or an empty value list are ignored.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs.MasterFormTypeEx == "POBinAlloc" && evargs.Values != null)
            {
                if (evargs.Values.Count == 0)
                    return;
                SAPbouiCOM.Form form;
                try
                {
                    // If the form has already closed, the lookup throws, and the selection is
                    // dropped without an error.
                    form = ConnectionHolder.Application.Forms.Item(FormUID);
                }
                catch
                {
                    return;
                }
                try
                {
                    // Freezing suspends redraws while the bin is written. The finally block
                    // unfreezes the form even if UpdateBinCode throws.
                    form.Select();
                    form.Freeze(true);
                    // Only the first selected value is used, even if several were returned.
                    var values = evargs.Values.First();
                    int bin = Convert.ToInt32(values.Value["AbsEntry"]);
                    // evargs.Row is a 1-based matrix row, so matrix row 1 updates model index 0.
                    PickOrderBinController.UpdateBinCode(form, bin, evargs.Row - 1);

                }
                finally
                {
                    form.Freeze(false);
                }

                
            }
        }
        /// <summary>
        /// Second selection callback, which takes rows keyed in a sorted list. It acts only while
        /// DataSelectorHolder has a form UID and the target form is a bin allocation form.
        /// </summary>
        public override void OnDataSelectionAfter(String FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                if (form.TypeEx == "POBinAlloc")
                {
                    try
                    {
                        form.Freeze(true);
                        // Uses the entry with the lowest key and writes its BinCode into column 1
                        // of row 0 of dtBinAlloc. It then reloads the mtxBins matrix so the grid
                        // shows the new value.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            form.DataSources.DataTables.Item("dtBinAlloc").SetValue(1, 0, (string)data[data.Keys[0]]["BinCode"]);
                            ((form.Items.Item("mtxBins").Specific as Matrix) as IMatrix).LoadFromDataSourceEx(false);
                        }

                        // OK mode is set even when no data was returned.
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                    catch (Exception ex)
                    {
                        // Errors are shown to the user instead of propagating to the event loop.
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // Whether or not the write succeeded, the form is unfrozen and both
                        // selector objects are disposed.
                        form.Freeze(false);
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Only edits to the "Alloc" column that actually changed a value are recalculated. The
        /// 1-based matrix row becomes a 0-based index.
        /// </summary>
        public override void OnValidateAfter(String FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "Alloc" && itemEvent.ItemChanged)
            {
                PickOrderBinController.UpdateBinAllocationQuantity(itemEvent.CurrentForm, itemEvent.Row - 1);
            }
        }
        /// <summary>
        /// Runs before the standard press, so controller work here happens before the form's own
        /// handling of the button.
        /// </summary>
        public override void OnItemPressedBefore(String FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "up")
            {
                (itemEvent.CurrentForm.Items.Item("up").Specific as SAPbouiCOM.PictureBox).Picture = "UP_TRIANGLE_PRESSED";
                // Shows the pressed arrow image, then moves the current position up.
                // OnItemPressedAfter restores the image.
                PickOrderBinController.Move(itemEvent.CurrentForm, Direction.UP);
            }
            if (itemEvent.ItemUID == "down")
            {
                (itemEvent.CurrentForm.Items.Item("down").Specific as SAPbouiCOM.PictureBox).Picture =
                    "DOWN_TRIANGLE_PRESSED";
                PickOrderBinController.Move(itemEvent.CurrentForm, Direction.DOWN);
            }
            // Clears every allocation of the current picked entry. It then reloads the form and
            // sets update mode so the cleared values can be saved.
            if (itemEvent.ItemUID == "btnClAlloc")
            {
                var allocation = PickOrderBinController.GetUIAllocation(itemEvent.CurrentForm);
                allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => b.Allocated = 0);
                PickOrderBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            // In update mode, the pick order is updated before the standard "1" button action
            // proceeds.
            if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE && itemEvent.ItemUID == "1")
            {
                PickOrderBinController.UpdatePickOrder(itemEvent.CurrentForm);
            }
        }

        /// <summary>
        /// Applies the automatic allocation chosen in the button combo to the current picked entry.
        /// The trimmed key is compared against the keys that ResetButton adds, and only one branch
        /// can match.
        /// </summary>
        public override void OnComboSelectAfter(String FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            SAPbouiCOM.ButtonCombo btn = form.Items.Item("btnAlloc").Specific;
            string value = btn.Selected.Value.Trim();
            var allocation = PickOrderBinController.GetUIAllocation(itemEvent.CurrentForm);
            try
            {
                // Runs only while the entry still has a remaining quantity, and adds to the
                // existing allocations without resetting them. A bin with less Available than the
                // remaining quantity gets its Available added. The first bin whose Available
                // covers the remaining quantity gets that remainder added and ends the loop.
                if (value.Equals("Remain") && allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity > 0)
                {
                    foreach (var bin in allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations)
                    {
                        if (bin.Available > 0)
                        {
                            if (bin.Available < allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity)
                            {
                                bin.Allocated += bin.Available;
                            }
                            else
                            {
                                bin.Allocated += allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;
                                break;
                            }
                        }


                    }
                }

                if (value.Equals("SingleChoice"))
                {
                    // With exactly one bin, that bin receives the picked quantity, capped by its
                    // Available once its allocation is reset. Example: quantity 5 and Available 3
                    // sets 3; quantity 5 and Available 7 sets 5.
                    if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Count == 1)
                    {
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => b.Allocated = 0);
                        if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Available < allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity)
                        {
                            allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated += allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Available;
                        }
                        else
                        {
                            allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        }
                    }
                    // When total bin stock equals the picked quantity, every bin takes its whole
                    // Available. This runs only when the single-bin branch did not apply.
                    else if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Sum(b => b.InWarehouse)
                        == allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity)
                    {
                        foreach (var bin in allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations)
                        {
                            bin.Allocated += bin.Available;
                        }
                    }
                }

                // Each ordered strategy first resets all allocations, then walks the bins in its
                // own order. A bin whose InWarehouse is below the RemainingQuantity, as read at
                // that point, gets its whole stock. The first bin that covers the remainder gets
                // exactly the remainder, and the loop stops.
                if (value.Equals("BinLocationCodeorder"))
                {
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => b.Allocated = 0);

                    // Orders bins ascending by BinCode using the default string comparer.
                    foreach (var bin in allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.OrderBy(b => b.BinCode))
                    {
                        if (bin.InWarehouse < allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity)
                        {
                            bin.Allocated = bin.InWarehouse;
                        }
                        else
                        {
                            bin.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;
                            break;
                        }
                    }
                }
                if (value.Equals("AlternativeSortCodeOrder"))
                {
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => b.Allocated = 0);

                    // Same fill rule as above, with bins ordered by their alternative sort code.
                    foreach (var bin in allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.OrderBy(b => b.AlternativeBinSortcode))
                    {
                        if (bin.InWarehouse < allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity)
                        {
                            bin.Allocated = bin.InWarehouse;
                        }
                        else
                        {
                            bin.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;
                            break;
                        }
                    }
                }

                if (value.Equals("DescendingQty"))
                {
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => b.Allocated = 0);

                    // Largest stock first. For example, bins holding 2, 8 and 5 are visited in the
                    // order 8, 5, 2.
                    foreach (var bin in allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.OrderByDescending(b => b.InWarehouse))
                    {
                        if (bin.InWarehouse < allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity)
                        {
                            bin.Allocated = bin.InWarehouse;
                        }
                        else
                        {
                            bin.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;
                            break;
                        }
                    }
                }
                if (value.Equals("AscendingQty"))
                {
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => b.Allocated = 0);

                    // Smallest stock first. For example, bins holding 2, 8 and 5 are visited in
                    // the order 2, 5, 8.
                    foreach (var bin in allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.OrderBy(b => b.InWarehouse))
                    {
                        if (bin.InWarehouse < allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity)
                        {
                            bin.Allocated = bin.InWarehouse;
                        }
                        else
                        {
                            bin.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;
                            break;
                        }
                    }
                }
                if (value.Equals("FIFO"))
                {
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => b.Allocated = 0);
                    // The bin order comes from ItemUtils for the row's item, the picked entry's
                    // batch, serial or document number and the row's warehouse. Bins are taken in
                    // the order that ItemUtils returns them.
                    foreach (var binAbs in ItemUtils.GetItemFIFOBinsWitnOnHandQty(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode,
                                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BatchSerialorDocNum, allocation.DocumentRows[allocation.CurrentPosition].WhsCode))
                    {
                        // Listed bins that have no allocation entry for this picked entry are
                        // skipped. Bins are also skipped once the remaining quantity is no longer
                        // positive.
                        var selected_bin = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.FirstOrDefault(b => b.BinAbsEntry == binAbs);
                        if (selected_bin != null && allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity > 0)
                        {

                            if (selected_bin.InWarehouse < allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity)
                            {
                                selected_bin.Allocated = selected_bin.InWarehouse;
                            }
                            else
                            {
                                selected_bin.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;
                                break;
                            }
                        }
                    }


                }
                if (value.Equals("LIFO"))
                {
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => b.Allocated = 0);
                    // Same fill rule as FIFO, with the bin order taken from ItemUtils' LIFO list.
                    foreach (var binAbs in ItemUtils.GetItemLIFOBinsWitnOnHandQty(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode,
                                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BatchSerialorDocNum, allocation.DocumentRows[allocation.CurrentPosition].WhsCode))
                    {
                        var selected_bin = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.FirstOrDefault(b => b.BinAbsEntry == binAbs);
                        if (selected_bin != null && allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity > 0)
                        {

                            if (selected_bin.InWarehouse < allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity)
                            {
                                selected_bin.Allocated = selected_bin.InWarehouse;
                            }
                            else
                            {
                                selected_bin.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;
                                break;
                            }
                        }
                    }


                }
                // Writes the changed model back to the form. Update mode makes the next press of
                // "1" save the result through UpdatePickOrder.
                PickOrderBinController.ReloadForm(form, allocation);
                itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            finally
            {
                // The combo is rebuilt even if an allocation branch throws, so the next selection
                // starts from the default caption and list.
                ResetButton(btn);
            }
        }
        /// <summary>
        /// Rebuilds the combo's list from scratch. It removes the entry at index 0 until none are
        /// left, then adds the eight keys with translated labels.
        /// </summary>
        private void ResetButton(ButtonCombo btn)
        {
            while (btn.ValidValues.Count != 0)
            {
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }

            btn.Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_AutomaticAllocation");
            // These keys must match the strings compared in OnComboSelectAfter. A key added here
            // without a branch there does nothing when selected.
            btn.ValidValues.Add("Remain", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_Remaining"));
            btn.ValidValues.Add("SingleChoice", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_SingleChoice"));
            btn.ValidValues.Add("BinLocationCodeorder", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_BinLocationCodeOrder"));
            btn.ValidValues.Add("AlternativeSortCodeOrder", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_AlternativeSortCodeOrder"));
            btn.ValidValues.Add("DescendingQty", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_DescendingQty"));
            btn.ValidValues.Add("AscendingQty", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_AscendingQty"));
            btn.ValidValues.Add("FIFO", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_FIFO"));
            btn.ValidValues.Add("LIFO", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_LIFO"));
            // Shows only the translated descriptions, not the keys.
            btn.ExpandType = BoExpandType.et_DescriptionOnly;
        }

        /// <summary>
        /// Replaces the standard link arrows of two matrix columns with custom navigation.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(String FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "InWhs")
            {
                // The bin AbsEntry comes from the "Bin" column of dtBinAlloc at the 0-based row.
                // The item and document number come from the form's user data sources.
                object BinAbs = itemEvent.CurrentForm.DataSources.DataTables.Item("dtBinAlloc").GetValue("Bin", itemEvent.Row - 1);
                string ItemNo = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ItemNo").Value.Trim();
                string docNo = itemEvent.CurrentForm.DataSources.UserDataSources.Item("PrnNum").Value.Trim();
                FormOpener.OpenBinLocContentList(BinAbs, ItemNo, docNo);
                // Cancels the default link action, so only the bin content list opens.
                this.SetBubbleEvent(false);
            }
            if (itemEvent.ColUID == "bin")
            {
                // Opens a form through menu "1611" and works on whatever form is active
                // afterwards. If that form is not of type 1470000002, the method returns before
                // the try, and the default link action is not cancelled.
                ConnectionHolder.Application.Menus.Item("1611").Activate();
                var fs = ConnectionHolder.Application.Forms.ActiveForm;
                if (fs.Type != 1470000002) return;
                try
                {
                    fs.Freeze(true);
                    // The form is switched to find mode, the row's BinCode is entered in the
                    // search field, and then item "1470000004" is clicked to run the search.
                    fs.Mode = BoFormMode.fm_FIND_MODE;

                    // The matrix row indexes BinAllocations of the current picked entry directly.
                    // This relies on the matrix rows being in the same order as that list.
                    var allocation = PickOrderBinController.GetUIAllocation(itemEvent.CurrentForm);
                    ((EditText)fs.Items.Item("1470000031").Specific).Value =
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[itemEvent.Row - 1].BinCode;
                    fs.Items.Item("1470000004").Click();
                }
                finally
                {
                    fs.Freeze(false);

                    // Runs in the finally block, so the default link action is cancelled even if
                    // filling the search field throws.
                    SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// Resizes only visible forms, using the layout loaded in the constructor.
        /// </summary>
        public override void OnFormResizeAfter(String FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
        }

        /// <summary>
        /// When the form closes, the controller clears the parent form's user data sources.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            PickOrderBinController.ClearParentUDS(itemEvent.CurrentForm);
        }
    }

}
