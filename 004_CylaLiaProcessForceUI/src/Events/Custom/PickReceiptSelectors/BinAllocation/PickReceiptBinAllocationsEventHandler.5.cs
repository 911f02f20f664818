/*
 * Handles the SAP Business One UI events of the CT_BinAllocReceipt form, where the quantity of a
 * picked receipt line is spread across bin locations. Almost every handler follows the same path:
 * it fetches the allocation model from PickReceiptBinController.GetUIAllocation and works on the
 * entry that CurrentPosition and PickedCurrentPosition select. It then changes that entry's
 * BinAllocations list, redraws the form with ReloadForm and switches the form to update mode.
 * Pressing item "1" in update mode writes the model back through UpdatePickLReceipt, and closing
 * the form clears the parent's user data sources. Data selector and choose-from-list results
 * become bin rows through AddBins.
 */
using System;
using System.Linq;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using System.Collections.Generic;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation

{
    using Model = CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model;

    [EnableEvent(FormTypeString)]
    [ApplyFilter(FormTypeString)]
    class PickReceiptBinAllocationsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Must equal the form's TypeEx: HandleEvent, both data-selection handlers and the two
        /// class attributes all compare against this value.
        /// </summary>
        private const string FormTypeString = "CT_BinAllocReceipt";
        /// <summary>
        /// The move arrows are picture items; the four image names below are swapped between their
        /// pressed and not-pressed states by the item-pressed handlers.
        /// </summary>
        private const string ButtonMoveUpItemUID = "up";
        private const string ButtonMoveDownItemUID = "down";
        private const string MoveUpImageUIDNotPressed = "UP_TRIANGLE";
        private const string MoveDownImageUIDNotPressed = "DOWN_TRIANGLE";
        private const string MoveUpImageUIDPressed = "UP_TRIANGLE_PRESSED";
        private const string MoveDownImageUIDPressed = "DOWN_TRIANGLE_PRESSED";
        private const string ButtonClearBinAllocationsItemUID = "btnClAlloc";
        private const string BtnAllocItemUID = "btnAlloc";
        /// <summary>
        /// Data table behind the bins matrix; the second data-selection handler writes column index
        /// ColBinCode (1) of its row 0.
        /// </summary>
        private const string Dtbins = "dtBinAlloc";
        private const int ColBinCode = 1;
        /// <summary>
        /// Key read from each row dictionary that the data selector returns.
        /// </summary>
        private const string BinCode = "BinCode";
        private const string BinsMatrixUID = "mtxBins";
        private const string ColAlloc = "Alloc";
        /// <summary>
        /// Column whose link arrow opens the bin master data form in OnMatrixLinkPressedBefore.
        /// </summary>
        private const string ColBin = "bin";
        private const string Remain = "Remain";
        private const string DefaultBin = "DefaultBin";
        private const string LastBin = "LastBin";
        private const string CurrentBin = "CurrentBin";
        private const string CurrentAndHistorical = "CurrentAndHistorical";
        private const string LinkToBinMenuID = "1611";
        /// <summary>
        /// Form type expected after the LinkToBinMenuID menu is activated; BinCodeItemUID and
        /// FindButtonItemUID are items on that form and are used only once the type check passes.
        /// </summary>
        private const int BinsFormID = 1470000002;
        private const string BinCodeItemUID = "1470000031";
        private const string FindButtonItemUID = "1470000004";

        public PickReceiptBinAllocationsEventHandler()
        {
            InitializeFormResizeInfo();
        }
        /// <summary>
        /// The layout XML path is resolved against Environment.CurrentDirectory, so the process's
        /// working directory must be the folder that holds UI/Forms.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            formresizer = new FormResizeInfo(System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/PickReceiptSelectors/BinAllocations/PickReceiptBinAllocationsForm.xml"));
        }
        /// <summary>
        /// Returns true only for the bin allocation form type, so this handler ignores events from
        /// every other form.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == FormTypeString;
        }

        /// <summary>
        /// Completes the press that OnItemPressedBefore started: the real UP or DOWN move already
        /// ran there, so this step only restores the normal arrow image and calls Move with
        /// Direction.NONE.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == ButtonMoveUpItemUID)
            {
                (itemEvent.CurrentForm.Items.Item(ButtonMoveUpItemUID).Specific as PictureBox).Picture = MoveUpImageUIDNotPressed;
                PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.NONE);
            }
            if (itemEvent.ItemUID == ButtonMoveDownItemUID)
            {
                (itemEvent.CurrentForm.Items.Item(ButtonMoveDownItemUID).Specific as PictureBox).Picture = MoveDownImageUIDNotPressed;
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
        /// Acts only when the list returned at least one selected row and the form is not in find
        /// mode, and only for the CFL_Bins list.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                var oCFLEvvent = itemEvent.CFL_Event;
                if (oCFLEvvent != null && oCFLEvvent.SelectedObjects != null && oCFLEvvent.SelectedObjects.Rows.Count > 0 && form.Mode != BoFormMode.fm_FIND_MODE)
                {
                    if (oCFLEvvent.ChooseFromListUID == "CFL_Bins")
                    {
                        var binsToAddAbsEntry = new List<int>();
                        // Only row 0 of the selection is read, so if several bins are chosen at
                        // once, just the first one is added.
                        binsToAddAbsEntry.Add(oCFLEvvent.SelectedObjects.GetValue("AbsEntry", 0));

                        // Matrix rows are 1-based and the controller takes a 0-based index:
                        // clicking on row 3 passes 2.
                        PickReceiptBinController.AddBins(form, binsToAddAbsEntry, itemEvent.Row - 1);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Overload for data selector results. It runs only when the master form has this form's
        /// type, and returns early on a null or empty value list.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs.MasterFormTypeEx == FormTypeString)
            {
                var sortedList = evargs.Values;

                if (sortedList != null)
                {
                    if (sortedList.Count == 0)
                        return;

                    Form form;
                    try
                    {
                        // If no open form matches FormUID, Forms.Item throws; the handler then
                        // returns quietly, since there is nothing left to update.
                        form = Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID);
                    }
                    catch
                    {
                        return;
                    }

                    try
                    {
                        // The form is selected and then frozen so that AddBins can add several
                        // rows without a redraw after each; the finally block unfreezes it even if
                        // AddBins throws.
                        form.Select();
                        form.Freeze(true);

                        // Each selected row must hold an AbsEntry value that converts to an int;
                        // the resulting list keeps the key order of the sorted list.
                        var binAbsEntryList = sortedList.Select(v => Convert.ToInt32(v.Value["AbsEntry"])).ToList();

                        PickReceiptBinController.AddBins(form, binAbsEntryList, evargs.Row - 1);

                        // A form in add mode stays in add mode; any other mode becomes update mode
                        // so that the new rows are saved.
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
        }

        /// <summary>
        /// Second overload, used when a data selector is open (DataSelectorHolder.FormUid is set).
        /// It writes a single bin code into the bins data table and does not add rows through the
        /// controller.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, System.Collections.Generic.SortedList<int, System.Collections.Generic.Dictionary<string, object>> data)
        {
            try
            {
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
                {
                    // An unknown FormUid makes Forms.Item throw; the outer catch passes that
                    // exception on to the caller.
                    var form = Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid);

                    if (form.TypeEx == FormTypeString)
                    {
                        try
                        {
                            form.Freeze(true);

                            // Both checks are needed: the list must have a row and that row must
                            // have at least one value. Because data is a SortedList, Keys[0] is
                            // the smallest key, so only the first row counts.
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                            {
                                // Only row 0 of the data table changes; LoadFromDataSourceEx then
                                // pushes the table into the matrix so that the new bin code
                                // appears.
                                form.DataSources.DataTables.Item(Dtbins).SetValue(ColBinCode, 0, (string)data[data.Keys[0]][BinCode]);

                                (form.Items.Item(BinsMatrixUID).Specific as Matrix).LoadFromDataSourceEx(false);

                                // Add mode is kept as is; any other mode is raised to update so
                                // the OK button will persist the selected bin.
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors inside the form update are shown to the user rather than
                            // passed on, so the cleanup in finally still runs.
                            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        }
                        finally
                        {
                            form.Freeze(false);

                            // The selector form and its holder are disposed whatever the outcome,
                            // so every later selection has to open a new selector.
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
        /// Recalculates the model only when a cell in the Alloc column has really changed; the row
        /// is turned into a 0-based index, as in the other handlers.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == ColAlloc && itemEvent.ItemChanged)
            {
                PickReceiptBinController.UpdateBinAllocationQuantity(itemEvent.CurrentForm, itemEvent.Row - 1);
            }
        }

        /// <summary>
        /// Runs before SAP processes the press, so the arrow shows its pressed image and the row
        /// moves right away; OnItemPressedAfter then restores the image.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == ButtonMoveUpItemUID)
            {
                (itemEvent.CurrentForm.Items.Item(ButtonMoveUpItemUID).Specific as PictureBox).Picture = MoveUpImageUIDPressed;
                PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.UP);
            }
            if (itemEvent.ItemUID == ButtonMoveDownItemUID)
            {
                (itemEvent.CurrentForm.Items.Item(ButtonMoveDownItemUID).Specific as PictureBox).Picture = MoveDownImageUIDPressed;
                PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.DOWN);
            }

            if (itemEvent.ItemUID == ButtonClearBinAllocationsItemUID)
            {
                // Clearing sets Allocated to 0 on every bin of the current picked entry but keeps
                // the bin rows; the form is then redrawn and put in update mode so the cleared
                // state can be saved.
                var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => b.Allocated = 0);
                PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }

            // Item "1" in update mode copies the edited allocation back through the controller
            // before SAP handles the press itself.
            if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE && itemEvent.ItemUID == "1")
            {
                PickReceiptBinController.UpdatePickLReceipt(itemEvent.CurrentForm);
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Closing the form clears the user data sources of the parent form that opened it.
            PickReceiptBinController.ClearParentUDS(itemEvent.CurrentForm);
        }

        /// <summary>
        /// Handles the automatic-allocation button combo. The trimmed value chosen is compared with
        /// the five option keys, and every branch works on the current picked entry. The finally
        /// block always rebuilds the combo, even when a branch throws, so the button goes back to
        /// its caption and options.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cbBtn = form.Items.Item(BtnAllocItemUID).Specific as ButtonCombo;
            var val = cbBtn.Selected.Value.Trim();

            var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
            try
            {
                if (val.Equals(Remain))
                {
                    // Remain adds the picked entry's RemainingQuantity to the first bin row and
                    // needs that row to have a bin; for example, Allocated 3 with
                    // RemainingQuantity 4 gives 7.
                    if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].BinAbsEntry == 0)
                        throw new Exception("Item is not fully allocated to bin locations; bin locations are not available or quantity exceeds the maximum");

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated += allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                if (val.Equals(DefaultBin))
                {
                    // This call passes the warehouse before the item code, while the last-bin and
                    // current-bin calls pass the item code first.
                    var itemBinLoc = ItemUtils.GetDefaultItemBinLocationForWarehouse(String.Empty, allocation.DocumentRows[allocation.CurrentPosition].WhsCode, allocation.DocumentRows[allocation.CurrentPosition].ItemCode);
                    if (itemBinLoc == 0)
                        throw new Exception(string.Format("Item \"{0}\" does not have a specified default bin", allocation.DocumentRows[allocation.CurrentPosition].ItemCode));

                    // Every entry with a BinAbsEntry of zero or more is removed. The default bin
                    // then gets the whole picked Quantity, and a blank entry goes last: Quantity
                    // 10 gives one row with 10 on that bin, then the blank row.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);

                    var ba = new Model.BinUIAllocationBins();
                    ba.BinAbsEntry = itemBinLoc;
                    ba.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(ba);
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new Model.BinUIAllocationBins());

                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                if (val.Equals(LastBin))
                {
                    // A result of 0 means no last bin is known, and the translated message is
                    // raised as an exception.
                    var itemBinLoc = ItemUtils.GetItemLastBinLocation(String.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (itemBinLoc == 0)
                        throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_BinLications_Quantity_Not_Allocated"));

                    // Same rebuild as for the default bin: the prior entries are dropped, one row
                    // takes the full Quantity and a blank row is added last.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);

                    var ba = new Model.BinUIAllocationBins();
                    ba.BinAbsEntry = itemBinLoc;
                    ba.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(ba);
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new Model.BinUIAllocationBins());

                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                if (val.Equals(CurrentBin))
                {
                    // Unlike the default and last-bin lookups, this one returns a list of bin
                    // entries, and an empty list is raised as an error.
                    var itemBinLoc = ItemUtils.GetItemCurrentBinLocation(String.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (itemBinLoc.Count == 0)
                        throw new Exception("No item on any bin location");

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                    // Each bin in the list is added with 0 allocated, in the order the lookup
                    // returned them.
                    itemBinLoc.ForEach(binAbsEntry =>
                    {
                        var ba = new Model.BinUIAllocationBins();
                        ba.BinAbsEntry = binAbsEntry;
                        ba.Allocated = 0;

                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(ba);
                    });

                    // The whole Quantity goes to index 0: bins [12, 15] with Quantity 10 give
                    // 12:10, 15:0 and then a blank row. Index 0 is the first bin just added only
                    // if no entry with a negative BinAbsEntry survived the RemoveAll.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new Model.BinUIAllocationBins());

                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                if (val.Equals(CurrentAndHistorical))
                {
                    // Same pattern as the current-bin branch, but the bins come from the combined
                    // current and historical lookup.
                    var itemBinLocs = ItemUtils.GetItemCurrentAndHistoricalBinLocation(String.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (itemBinLocs.Count == 0)
                        throw new Exception("No item on any bin location");

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                    itemBinLocs.ForEach(binAbsEntry =>
                    {
                        var ba = new Model.BinUIAllocationBins();
                        ba.BinAbsEntry = binAbsEntry;
                        ba.Allocated = 0;

                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(ba);
                    });

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new Model.BinUIAllocationBins());

                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            finally
            {
                ResetButton(cbBtn);
            }
        }

        /// <summary>
        /// Removes the options one by one at index 0 until none remain, then adds the five again
        /// with translated descriptions. These literal keys must stay equal to the Remain,
        /// DefaultBin, LastBin, CurrentBin and CurrentAndHistorical constants that
        /// OnComboSelectAfter compares against.
        /// </summary>
        private void ResetButton(ButtonCombo btn)
        {
            while (btn.ValidValues.Count != 0)
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);

            btn.Caption = Translation.GetTranslatedMessage("Bin_AutomaticAllocation");
            btn.ValidValues.Add("Remain", Translation.GetTranslatedMessage("Bin_Remaining"));
            btn.ValidValues.Add("DefaultBin", Translation.GetTranslatedMessage("Bin_DefaultBin"));
            btn.ValidValues.Add("LastBin", Translation.GetTranslatedMessage("Bin_LastBin"));
            btn.ValidValues.Add("CurrentBin", Translation.GetTranslatedMessage("Bin_CurrentBin"));
            btn.ValidValues.Add("CurrentAndHistorical", Translation.GetTranslatedMessage("Bin_CurrentAndHistorical"));
            // Only the description is shown, so users see translated text rather than the internal
            // keys.
            btn.ExpandType = BoExpandType.et_DescriptionOnly;
        }

        /// <summary>
        /// The link arrow in the bin column opens the form reached through LinkToBinMenuID. If the
        /// active form then has the expected type, the handler searches it for the bin code of the
        /// clicked row.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == ColBin)
            {
                ConnectionHolder.Application.Menus.Item(LinkToBinMenuID).Activate();

                var form = ConnectionHolder.Application.Forms.ActiveForm;
                // If a different form becomes active, the handler returns before the try block, so
                // the link event is not cancelled.
                if (form.Type != BinsFormID)
                    return;

                try
                {
                    form.Freeze(true);
                    // Find mode must be set before the bin code is written, so that clicking the
                    // find button searches for that code instead of editing a record.
                    form.Mode = BoFormMode.fm_FIND_MODE;
                    var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                    (form.Items.Item(BinCodeItemUID).Specific as EditText).Value = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[itemEvent.Row - 1].BinCode;
                    form.Items.Item(FindButtonItemUID).Click();
                }
                finally
                {
                    form.Freeze(false);
                    // Cancelling the bubble stops SAP's default link action, because the search
                    // above has already opened the record.
                    SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// Resizes only visible forms, using the formresizer built from the layout XML in the
        /// constructor.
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
