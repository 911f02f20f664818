/*
 * Handles the events of the bin allocation form for pick receipts, form type CT_BinAllocReceipt,
 * and hands most of the work to PickReceiptBinController. The up and down picture buttons move
 * between lines. Bins chosen through the choose-from-list or the data selector are added at the
 * clicked row, and edits to the "Alloc" column update the allocated quantity. The automatic
 * allocation button combo and the clear button work on the allocation object returned by
 * GetUIAllocation, always at DocumentRows[CurrentPosition].Picked[PickedCurrentPosition]. After
 * changing that object they push it back with ReloadForm and put the form in update mode, so
 * pressing item "1" in update mode saves through UpdatePickLReceipt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Enums;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.Events.Filters;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Extensions;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.API.Documents.Manufacturing;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{
    /// <summary>
    /// The attributes bind this handler to the CT_BinAllocReceipt form type, and HandleEvent checks
    /// that same form type again at runtime.
    /// </summary>
    [EnableEvent("CT_BinAllocReceipt")]
    [ApplyFilter("CT_BinAllocReceipt")]
    class PickReceiptBinAllocationsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The resize layout is loaded once when the handler is built, so formresizer is ready
        /// before OnFormResizeAfter runs.
        /// </summary>
        public PickReceiptBinAllocationsEventHandler()
            : base()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The XML path is built from Environment.CurrentDirectory, so the layout file must
                // sit under the process's working directory. Any exception from FormResizeInfo is
                // rethrown, which makes construction of the handler fail.
                this.formresizer = new FormResizeInfo(@"" + System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI/Forms/Custom/PickReceiptSelectors/BinAllocations/PickReceiptBinAllocationsForm.xml"));
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Accepts the event only when the form's TypeEx is exactly "CT_BinAllocReceipt"; it
        /// returns false for every other form.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "CT_BinAllocReceipt";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The real move happens in OnItemPressedBefore. This after-event only restores the
        /// unpressed triangle picture and calls Move with Direction.NONE, which ends the press.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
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

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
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
        /// Runs after a choose-from-list selection. It acts only when at least one object was
        /// chosen, the form is not in find mode and the list is "CFL_Bins".
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;

                var vals = itemEvent.CFL_Event;
                if (vals != null && vals.SelectedObjects != null && vals.SelectedObjects.Rows.Count > 0 && form.Mode != BoFormMode.fm_FIND_MODE)
                {
                    if (vals.ChooseFromListUID == "CFL_Bins")
                    {
                        var bins = new List<int>();
                        // Only the first selected row's AbsEntry is used, even if several rows
                        // were chosen in the list.
                        bins.Add(vals.SelectedObjects.GetValue("AbsEntry", 0));
                        // The matrix row is 1-based and the controller takes a 0-based index; a
                        // pick on matrix row 3 passes index 2.
                        PickReceiptBinController.AddBins(form, bins, itemEvent.Row - 1);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Data selector path that adds several bins at once. It returns quietly when the selection
        /// is empty or when the form with FormUID can no longer be found.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {

            try
            {
                if (evargs.MasterFormTypeEx == "CT_BinAllocReceipt" && evargs.Values != null)
                {
                    if (evargs.Values.Count == 0) return;

                    SAPbouiCOM.Form mForm;
                    try
                    {
                        mForm = ConnectionHolder.Application.Forms.Item(FormUID);
                    }
                    catch
                    {
                        return;
                    }
                    try
                    {
                        mForm.Select();
                        // Freezing stops the matrix from redrawing while bins are added. The
                        // finally block unfreezes it even if AddBins throws.
                        mForm.Freeze(true);

                        // Each selected value must hold an "AbsEntry" key. A missing key throws
                        // KeyNotFoundException, and a non-numeric value makes Convert.ToInt32
                        // throw.
                        var bins = evargs.Values.Select(v => Convert.ToInt32(v.Value["AbsEntry"])).ToList();


                        PickReceiptBinController.AddBins(mForm, bins, evargs.Row - 1);
                        // A form in add mode keeps add mode. Any other mode is switched to update
                        // mode so the added bins count as a pending change.
                        if (mForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        {
                            mForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    finally
                    {
                        mForm.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Second data selector overload. It acts only while DataSelectorHolder holds a form UID
        /// and the target form is a CT_BinAllocReceipt form.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, Object>> data)
        {
            try
            {
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
                {
                    SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                    if (form.TypeEx == "CT_BinAllocReceipt")
                    {
                        try
                        {
                            form.Freeze(true);
                            // Because SortedList keeps its keys ordered, data.Keys[0] is the
                            // lowest key, and only that entry's "BinCode" is written into column
                            // 1, row 0 of dtBinAlloc.
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                            {
                                form.DataSources.DataTables.Item("dtBinAlloc").SetValue(1, 0, (string)data[data.Keys[0]]["BinCode"]);

                                (form.Items.Item("mtxBins").Specific as Matrix).LoadFromDataSourceEx(false);

                            }
                            // The form goes to OK mode even when nothing was selected.
                            form.Mode = BoFormMode.fm_OK_MODE;
                        }
                        catch (Exception ex)
                        {
                            // Errors inside this block are shown to the user and not rethrown, so
                            // the finally cleanup always runs.
                            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        }
                        finally
                        {
                            form.Freeze(false);
                            // The selector form and its holder are disposed on every outcome,
                            // success or error, so the next selection starts from a cleared
                            // holder.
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
        /// Only a changed value in the "Alloc" column triggers a recalculation, using the 0-based
        /// index of the edited row.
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
        /// The before-press event does the actual up and down moves, the clearing of allocations
        /// and the save, all before the form's default handling of the press.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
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
                    //Clear allocation button was pressed..
                    var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                    // Clearing sets Allocated to 0 on every bin of the current picked line but
                    // keeps the bins in the list. A line with bins holding 3 and 2 ends up with
                    // both at 0.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => b.Allocated = 0);
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                // Item "1" saves through UpdatePickLReceipt only when the form is in update mode.
                // In other modes nothing is written here, and the press continues to the default
                // handling.
                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    if (itemEvent.ItemUID == "1")
                    {
                        PickReceiptBinController.UpdatePickLReceipt(itemEvent.CurrentForm);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After the form closes, the controller clears the parent form's user data sources.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                PickReceiptBinController.ClearParentUDS(itemEvent.CurrentForm);
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// The button combo serves as a menu of allocation actions. The chosen key is read and
        /// trimmed, and the matching branch rewrites the current picked line's bin list.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                ButtonCombo btn = (ButtonCombo)(form.Items.Item("btnAlloc").Specific);
                string selected = btn.Selected.Value.Trim();

                var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);

                try
                {

                    // "Remain" requires the first bin entry to carry a real bin, since a
                    // BinAbsEntry of 0 stops it with an error. It then adds RemainingQuantity to
                    // that first bin; with 4 already allocated and 6 remaining, the first bin
                    // holds 10.
                    if (selected.Equals("Remain"))
                    {
                        if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].BinAbsEntry == 0)
                        {
                            throw new Exception(@"Item is not fully allocated to bin locations; bin locations are not available or quantity exceeds the maximum");
                        }
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated += allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;
                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                    if (selected.Equals("DefaultBin"))
                    {
                        // The default bin helper takes the warehouse before the item code. A
                        // returned entry of 0 means no default bin, and the branch stops with an
                        // error that names the item.
                        int binEntry = Core.DI.Tools.ItemUtils.GetDefaultItemBinLocationForWarehouse(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].WhsCode, allocation.DocumentRows[allocation.CurrentPosition].ItemCode);
                        if (binEntry == 0)
                        {
                            throw new Exception(string.Format(@"Item ""{0}"" does not have a specified default bin", allocation.DocumentRows[allocation.CurrentPosition].ItemCode));
                        }

                        // RemoveAll drops every entry whose BinAbsEntry is 0 or greater, blank
                        // entries included; only entries with a negative BinAbsEntry remain. The
                        // single bin then receives the whole line Quantity, and a blank entry is
                        // appended after it.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                        BinUIAllocationBins newBinsUIBins = new BinUIAllocationBins();
                        newBinsUIBins.BinAbsEntry = binEntry;
                        newBinsUIBins.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(newBinsUIBins);
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    if (selected.Equals("LastBin"))
                    {
                        // The last-bin helper takes the item code before the warehouse, the
                        // reverse of the default bin call. An entry of 0 raises the translated
                        // "not allocated" message.
                        int binEntry = Core.DI.Tools.ItemUtils.GetItemLastBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                        if (binEntry == 0)
                        {
                            throw new Exception(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BinLications_Quantity_Not_Allocated"));
                        }

                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                        BinUIAllocationBins newBinsUIBins = new BinUIAllocationBins();
                        newBinsUIBins.BinAbsEntry = binEntry;
                        newBinsUIBins.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(newBinsUIBins);
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    if (selected.Equals("CurrentBin"))
                    {
                        // Every bin that currently holds the item is added with 0 allocated, and
                        // then the first bin receives the full Quantity. With bins [12, 40] and a
                        // quantity of 5, the list becomes 12:5, 40:0, followed by a blank entry.
                        var binEntries = Core.DI.Tools.ItemUtils.GetItemCurrentBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                        if (binEntries.Count == 0)
                        {
                            throw new Exception("No item on any bin location");
                        }

                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                        binEntries.ForEach(binAbsEntry =>
                        {
                            BinUIAllocationBins newBinsUIBins = new BinUIAllocationBins();
                            newBinsUIBins.BinAbsEntry = binAbsEntry;
                            newBinsUIBins.Allocated = 0;
                            allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(newBinsUIBins);

                        });

                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                    // Same as "CurrentBin", but the bins come from the current and historical
                    // lookup. An empty result stops the branch with an error before the list is
                    // touched.
                    if (selected.Equals("CurrentAndHistorical"))
                    {
                        var binEntries = Core.DI.Tools.ItemUtils.GetItemCurrentAndHistoricalBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                        if (binEntries.Count == 0)
                        {
                            throw new Exception("No item on any bin location");
                        }
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                        binEntries.ForEach(binAbsEntry =>
                        {
                            BinUIAllocationBins newBinsUIBins = new BinUIAllocationBins();
                            newBinsUIBins.BinAbsEntry = binAbsEntry;
                            newBinsUIBins.Allocated = 0;
                            allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(newBinsUIBins);

                        });

                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;

                    }

                }
                finally
                {
                    // Runs whether or not a branch threw, so the combo always returns to its
                    // caption and its five options after a selection.
                    ResetButton(btn);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Rebuilds the combo from scratch. Removing index 0 until the count reaches 0 empties it;
        /// then the caption and the five actions are added with translated descriptions.
        /// </summary>
        private void ResetButton(ButtonCombo btn)
        {

            while (btn.ValidValues.Count > 0)
            {
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            btn.Caption = Translation.GetTranslatedMessage("Bin_AutomaticAllocation");
            // These keys must match the strings compared in OnComboSelectAfter. A key that differs
            // there would leave its option doing nothing.
            btn.ValidValues.Add("Remain", Translation.GetTranslatedMessage("Bin_Remaining"));
            btn.ValidValues.Add("DefaultBin", Translation.GetTranslatedMessage("Bin_DefaultBin"));
            btn.ValidValues.Add("LastBin", Translation.GetTranslatedMessage("Bin_LastBin"));
            btn.ValidValues.Add("CurrentBin", Translation.GetTranslatedMessage("Bin_CurrentBin"));
            btn.ValidValues.Add("CurrentAndHistorical", Translation.GetTranslatedMessage("Bin_CurrentAndHistorical"));
            // Showing descriptions only keeps the internal keys out of sight in the drop-down.
            btn.ExpandType = BoExpandType.et_DescriptionOnly;

        }

        /// <summary>
        /// Handles the link arrow of the "bin" column. It activates menu "1611" and continues only
        /// when the active form's Type is 1470000002; otherwise it returns before the event is
        /// cancelled.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ColUID == "bin")
                {
                    ConnectionHolder.Application.Menus.Item("1611").Activate();
                    Form mform = ConnectionHolder.Application.Forms.ActiveForm;
                    if (mform.Type != 1470000002)
                        return;
                    try
                    {
                        mform.Freeze(true);
                        // The opened form is set to find mode. The bin code of the clicked row,
                        // looked up at index Row - 1, is written into item "1470000031", and item
                        // "1470000004" is clicked.
                        mform.Mode = BoFormMode.fm_FIND_MODE;
                        var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                        (mform.Items.Item("1470000031").Specific as EditText).Value = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[itemEvent.Row - 1].BinCode;
                        mform.Items.Item("1470000004").Click(BoCellClickType.ct_Regular);

                    }
                    finally
                    {
                        mform.Freeze(false);
                        // Cancelling the bubble in finally suppresses the default link handling,
                        // even when filling the opened form failed.
                        base.SetBubbleEvent(false);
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
                var form = itemEvent.CurrentForm;
                // The resize runs only while the form is visible, and it uses the layout loaded in
                // the constructor.
                if (form.Visible)
                {
                    this.formresizer.Resize(ref form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
