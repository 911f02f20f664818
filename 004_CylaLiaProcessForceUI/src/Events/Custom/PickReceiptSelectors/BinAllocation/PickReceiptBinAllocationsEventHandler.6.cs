/*
 * Handles SAP Business One UI item events for forms of type CT_BinAllocReceipt, where a picked
 * quantity of a document row is spread across bin locations. Most handlers fetch a BinUIAllocation
 * from PickReceiptBinController, change the bins of the current document row and picked position,
 * redraw through ReloadForm and set update mode. Pressing item "1" in update mode then writes the
 * result back through UpdatePickLReceipt. Bins arrive from a choose-from-list, from the data
 * selector, or from the automatic allocation button combo, whose options are rebuilt after every
 * selection. The arrow pictures call Move with a direction before the press and with NONE after
 * it.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{
    [EnableEvent("CT_BinAllocReceipt")]
    [ApplyFilter("CT_BinAllocReceipt")]
    internal class PickReceiptBinAllocationsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The resize layout is loaded once per handler instance, so every resize event reuses the
        /// same FormResizeInfo.
        /// </summary>
        public PickReceiptBinAllocationsEventHandler() : base()
        {
            InitializeFormResizeInfo();
        }

        #region FormResize

        public void InitializeFormResizeInfo()
        {
            // The layout path is built from the process's current directory at construction time,
            // so it only resolves if that directory holds the UI folder.
            string path = System.IO.Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/PickReceiptSelectors/BinAllocations/PickReceiptBinAllocationsForm.xml");
            this.formresizer = new FormResizeInfo(path);
        }

        #endregion FormResize

        /// <summary>
        /// Only events whose form type is CT_BinAllocReceipt are taken; all other forms get false
        /// and are left to other handlers.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "CT_BinAllocReceipt";
        }

        /// <summary>
        /// Pairs with OnItemPressedBefore: the press there shows the pressed image and moves UP or
        /// DOWN, and here the normal triangle is restored and Move is called with NONE.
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
                ((PictureBox)itemEvent.CurrentForm.Items.Item("down").Specific).Picture = "DOWN_TRIANGLE";
                PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.NONE);
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Acts only for the CFL_Bins list, with at least one selected row, outside find mode;
        /// anything else returns without change.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form activeForm = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListEvent cflEvent = (itemEvent.CFL_Event);
            if (cflEvent == null || cflEvent.SelectedObjects == null || cflEvent.SelectedObjects.Rows.Count == 0 || activeForm.Mode == BoFormMode.fm_FIND_MODE || cflEvent.ChooseFromListUID != "CFL_Bins")
                return;
            List<int> binEntries = new List<int>();
            // Only the first selected row is used, so a multi-row choice adds a single bin.
            binEntries.Add(cflEvent.SelectedObjects.GetValue("AbsEntry", 0));
            // Matrix rows are 1-based while the controller takes a 0-based index; a pick on row 3
            // passes index 2.
            PickReceiptBinController.AddBins(activeForm, binEntries, itemEvent.Row - 1);
        }

        /// <summary>
        /// Handles a data selector result with several rows, adding one bin per selected value for
        /// the target row.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs.MasterFormTypeEx == "CT_BinAllocReceipt" && evargs.Values != null)
            {
                if (evargs.Values.Count == 0)
                    return;
                Form form;
                try
                {
                    // If the form can no longer be found, the selection is dropped silently.
                    form = ConnectionHolder.Application.Forms.Item(FormUID);
                }
                catch
                {
                    return;
                }
                try
                {
                    // The form is frozen around the update and unfrozen in finally, so it is
                    // redrawn even when a value fails to convert or AddBins throws.
                    form.Select();
                    form.Freeze(true);
                    // Each AbsEntry goes through Convert.ToInt32, so a non-numeric value throws
                    // and aborts the whole batch before any bin is added.
                    List<int> binEntries = evargs.Values.Select(v => Convert.ToInt32(v.Value["AbsEntry"])).ToList();
                    PickReceiptBinController.AddBins(form, binEntries, evargs.Row - 1);
                    // Add mode is kept as it is; any other mode becomes update mode so the new
                    // bins are saved on confirm.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Runs only while DataSelectorHolder still has a form UID; since finally disposes the
        /// holder, a second call for the same selection finds it empty and does nothing.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                Form drawingStandardForm = ConnectionHolder.Application.Forms.Item(FormUid);
                if (drawingStandardForm.TypeEx == "CT_BinAllocReceipt")
                {
                    try
                    {
                        drawingStandardForm.Freeze(true);
                        bool binWritten = false;
                        if (data.Count > 0)
                            if (data[data.Keys[0]].Count > 0)
                            {
                                // Only the bin code of the entry with the lowest key is written,
                                // always into column 1 of row 0 of dtBinAlloc, whatever row the
                                // selection came from; the matrix is then reloaded from that
                                // table.
                                drawingStandardForm.DataSources.DataTables.Item("dtBinAlloc").SetValue(1, 0, (string)data[data.Keys[0]]["BinCode"]);
                                (drawingStandardForm.Items.Item("mtxBins").Specific as SAPbouiCOM.Matrix).LoadFromDataSourceEx(false);
                                binWritten = true;
                            }
                        // The form goes back to OK mode when nothing was written; a written bin code
                        // switches it to update mode (add mode is left alone) so the change is saved.
                        if (!binWritten)
                            drawingStandardForm.Mode = BoFormMode.fm_OK_MODE;
                        else if (drawingStandardForm.Mode != BoFormMode.fm_ADD_MODE)
                            drawingStandardForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    catch (Exception ex) { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); }
                    finally
                    {
                        // Unfreezing and disposing the selector form and holder happen on success,
                        // failure and on the no-data path alike.
                        drawingStandardForm.Freeze(false);
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Quantities are recalculated only when the Alloc column was actually changed; the 1-based
        /// matrix row is passed as a 0-based index.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "Alloc" && itemEvent.ItemChanged)
            {
                PickReceiptBinController.UpdateBinAllocationQuantity(itemEvent.CurrentForm, itemEvent.Row - 1);
            }
        }

        /// <summary>
        /// Restores the automatic allocation combo to its base state after a choice.
        /// </summary>
        private void ResetButton(SAPbouiCOM.ButtonCombo btn)
        {
            // Removing by index 0 until the count is zero empties the list whatever its size, so
            // no option is duplicated by the Add calls below.
            while (btn.ValidValues.Count > 0)
            {
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            // The caption is set back because selecting an option can leave the chosen text on the
            // button.
            btn.Caption = Translation.GetTranslatedMessage("Bin_AutomaticAllocation");
            btn.ValidValues.Add("Remain", Translation.GetTranslatedMessage("Bin_Remaining"));
            btn.ValidValues.Add("DefaultBin", Translation.GetTranslatedMessage("Bin_DefaultBin"));
            btn.ValidValues.Add("LastBin", Translation.GetTranslatedMessage("Bin_LastBin"));
            btn.ValidValues.Add("CurrentBin", Translation.GetTranslatedMessage("Bin_CurrentBin"));
            btn.ValidValues.Add("CurrentAndHistorical", Translation.GetTranslatedMessage("Bin_CurrentAndHistorical"));
            btn.ExpandType = BoExpandType.et_DescriptionOnly;
        }

        /// <summary>
        /// Before a press the arrow gets its pressed image and Move is called with UP or DOWN;
        /// OnItemPressedAfter undoes the image.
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
                ((PictureBox)itemEvent.CurrentForm.Items.Item("down").Specific).Picture = "DOWN_TRIANGLE_PRESSED";
                PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.DOWN);
            }
            if (itemEvent.ItemUID == "btnClAlloc")
            {
                BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);

                // Clearing sets Allocated to 0 on every bin of the current picked position but
                // keeps the bins themselves in the list.
                allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => { b.Allocated = 0; });

                PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }

            // Checked after the branches above, so any mode they set counts here;
            // UpdatePickLReceipt runs before the press on item "1" is handled further.
            if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE && itemEvent.ItemUID == "1")
            {
                PickReceiptBinController.UpdatePickLReceipt(itemEvent.CurrentForm);
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // After the form closes, its parent's user data is cleared through the controller.
            PickReceiptBinController.ClearParentUDS(itemEvent.CurrentForm);
        }

        /// <summary>
        /// Each option changes the current picked position in place and ends in ReloadForm and
        /// update mode; a failed lookup throws before the list is touched.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form aForm = itemEvent.CurrentForm;

            ButtonCombo cmb = (aForm.Items.Item("btnAlloc").Specific as ButtonCombo);
            // The selected value, trimmed, picks the branch; the five values match those that
            // ResetButton adds.
            string selValue = cmb.Selected.Value.Trim();

            BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);

            try
            {
                if (selValue.Equals("Remain"))
                {
                    // Remain needs a real bin in the first entry; an AbsEntry of 0 there means no
                    // bin is set, so the error is raised instead.
                    if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].BinAbsEntry == 0)
                    {
                        throw new Exception("Item is not fully allocated to bin locations; bin locations are not available or quantity exceeds the maximum");
                    }
                    // The remaining quantity is added to what the first bin already holds; with 4
                    // already allocated and RemainingQuantity 6, it ends at 10.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated += allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                if (selValue.Equals("DefaultBin"))
                {
                    int defaultBin = ItemUtils.GetDefaultItemBinLocationForWarehouse(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].WhsCode, allocation.DocumentRows[allocation.CurrentPosition].ItemCode);
                    if (defaultBin == 0)
                    {
                        throw new Exception(string.Format("Item \"{0}\" does not have a specified default bin", allocation.DocumentRows[allocation.CurrentPosition].ItemCode));
                    }

                    // RemoveAll drops every entry with AbsEntry 0 or above, blank entries
                    // included; only negative entries stay.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);

                    BinUIAllocationBins newPosition = new BinUIAllocationBins();
                    newPosition.BinAbsEntry = defaultBin;
                    // The default bin gets the whole picked Quantity, not only what remains
                    // unallocated.
                    newPosition.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(newPosition);
                    // A new BinUIAllocationBins is appended after the filled entry, as in every
                    // option that rebuilds the list.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                if (selValue.Equals("LastBin"))
                {
                    BinUIAllocationBins newPosition;
                    // Note the argument order here is item then warehouse, while the default bin
                    // lookup above takes warehouse then item.
                    int lastBinLocation =
                        ItemUtils.GetItemLastBinLocation(
                            string.Empty,
                            allocation.DocumentRows[allocation.CurrentPosition].ItemCode,
                            allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    // A result of 0 means no last bin was found, so the translated error is raised
                    // before any entry is removed.
                    if (lastBinLocation == 0)
                    {
                        throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_BinLications_Quantity_Not_Allocated"));
                    }

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition]
                        .BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);

                    newPosition = new BinUIAllocationBins();
                    newPosition.BinAbsEntry = lastBinLocation;
                    // As with the default bin, the single last bin receives the full picked
                    // Quantity.
                    newPosition.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(newPosition);
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                if (selValue.Equals("CurrentBin"))
                {
                    // Returns every bin currently holding the item in the row's warehouse; an
                    // empty list raises an error before the list is changed.
                    List<int> itemBins = ItemUtils.GetItemCurrentBinLocation(
                        string.Empty,
                        allocation.DocumentRows[allocation.CurrentPosition].ItemCode,
                        allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (itemBins.Count == 0)
                    {
                        throw new Exception("No item on any bin location");
                    }

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);

                    // Each found bin is added with 0 allocated, in the order returned.
                    itemBins.ForEach(binAbsEntry =>
                                     {
                                         BinUIAllocationBins newPosition = new BinUIAllocationBins();

                                         newPosition.BinAbsEntry = binAbsEntry;
                                         newPosition.Allocated = 0;

                                         allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(
                                             newPosition);
                                     });

                    // The whole Quantity then goes to the first entry of the list; for bins [12,
                    // 40] and Quantity 5 the result is 12:5, 40:0 and a trailing blank entry.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated =
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                if (selValue.Equals("CurrentAndHistorical"))
                {
                    // Same as CurrentBin, but the lookup also returns bins that held the item
                    // before.
                    List<int> itemBins = ItemUtils.GetItemCurrentAndHistoricalBinLocation(
                        string.Empty,
                        allocation.DocumentRows[allocation.CurrentPosition].ItemCode,
                        allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (itemBins.Count == 0)
                    {
                        throw new Exception("No item on any bin location");
                    }

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);

                    itemBins.ForEach(binAbsEntry =>
                                     {
                                         BinUIAllocationBins newPosition = new BinUIAllocationBins();

                                         newPosition.BinAbsEntry = binAbsEntry;
                                         newPosition.Allocated = 0;

                                         allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(
                                             newPosition);
                                     });

                    // The first entry again receives the full Quantity and the rest stay at 0.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated =
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            finally
            {
                // Runs in finally, so the combo's options and caption are restored even when a
                // branch throws.
                ResetButton(cmb);
            }
        }

        /// <summary>
        /// A link on the bin column opens a search for that bin instead of the default link action.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "bin")
            {
                // Activating menu 1611 opens a form, which is then taken as the active form and
                // checked by its type.
                ConnectionHolder.Application.Menus.Item("1611").Activate();
                SAPbouiCOM.Form warehouseForm = ConnectionHolder.Application.Forms.ActiveForm;
                if (warehouseForm.Type == 1470000002)
                {
                    try
                    {
                        warehouseForm.Freeze(true);
                        // The form is put in find mode so the bin code below is used as a search
                        // value.
                        warehouseForm.Mode = BoFormMode.fm_FIND_MODE;

                        // Matrix row n maps to BinAllocations[n - 1] of the current picked
                        // position.
                        BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);

                        ((EditText)(warehouseForm.Items.Item("1470000031").Specific)).Value =
                            allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[itemEvent.Row - 1].BinCode;
                        // Clicking this item runs the search with the bin code just entered.
                        warehouseForm.Items.Item("1470000004").Click(BoCellClickType.ct_Regular);
                    }
                    finally
                    {
                        warehouseForm.Freeze(false);
                        // Bubbling is stopped only when the expected form type opened; otherwise
                        // the default link handling goes on.
                        SetBubbleEvent(false);
                    }
                }
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Hidden forms are not resized, so the layout is applied only once the form is
            // visible.
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
        }
    }
}
