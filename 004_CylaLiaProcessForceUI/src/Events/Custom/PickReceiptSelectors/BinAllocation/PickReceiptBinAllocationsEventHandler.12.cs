/*
 * Handles the SAP Business One UI events of the form whose type is "CT_BinAllocReceipt", where bin
 * allocations are edited for a pick receipt. Apart from the form resize info it keeps no state:
 * each handler asks PickReceiptBinController for the form's BinUIAllocation model and changes only
 * the entry at DocumentRows[CurrentPosition].Picked[PickedCurrentPosition]. It then redraws the
 * form through ReloadForm and sets update mode. Bins enter the model from a choose-from-list or a
 * data selector, the up and down arrows call Move, and pressing item "1" in update mode calls
 * UpdatePickLReceipt before the press goes on.
 */
using System;
using System.IO;
using System.Linq;
using CylaLia.ProcessForce.Debugging.Logging;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using System.Collections.Generic;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{
    // Handles events only for the "CT_BinAllocReceipt" form type, and HandleEvent checks the same
    // type string.
    [EnableEvent("CT_BinAllocReceipt")]
    [ApplyFilter("CT_BinAllocReceipt")]
#pragma warning disable 618
    [Log]
    class PickReceiptBinAllocationsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Loads the resize layout as soon as the handler is built, so formresizer is set before
        /// any resize event reaches OnFormResizeAfter.
        /// </summary>
        public PickReceiptBinAllocationsEventHandler() { InitializeFormResizeInfo(); }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The XML path is built from Environment.CurrentDirectory, so the process working
                // directory must hold the UI folder. If the file cannot be loaded, the exception
                // leaves the constructor.
                this.formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.IO.Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/PickReceiptSelectors/BinAllocations/PickReceiptBinAllocationsForm.xml"));
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Filters by form type, so the overrides below only run for the bin allocation form.
            return itemEvent.FormTypeEx == "CT_BinAllocReceipt";
        }

        /// <summary>
        /// Pairs with OnItemPressedBefore: the before event shows the pressed arrow image and moves
        /// UP or DOWN, and this after event restores the normal image and calls Move with NONE.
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

        /// <summary>
        /// Adds a single bin picked from the "CFL_Bins" list. The event is skipped in find mode,
        /// when nothing was selected, or when it comes from another list.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            IChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            if (cflEvent != null && cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0 && form.Mode != BoFormMode.fm_FIND_MODE && cflEvent.ChooseFromListUID == "CFL_Bins")
            {
                List<int> binsAbsEntires = new List<int>();
                // Only the first selected row (index 0) is read, so any further rows chosen in one
                // go are ignored.
                binsAbsEntires.Add(cflEvent.SelectedObjects.GetValue("AbsEntry", 0));
                // Matrix rows are 1-based and the controller takes a 0-based index, so row 3
                // becomes index 2.
                PickReceiptBinController.AddBins(form, binsAbsEntires, itemEvent.Row - 1);
            }
        }

        /// <summary>
        /// Handles bins chosen in the data selector for this form type. Each selected value's
        /// "AbsEntry" becomes an int and is passed to AddBins in one batch.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs.MasterFormTypeEx == "CT_BinAllocReceipt" && evargs.Values != null)
            {
                // An empty selection returns before the form is looked up, so the form is neither
                // frozen nor put into update mode.
                if (evargs.Values.Count == 0) return;
                Form form;
                try
                {
                    // Forms.Item throws for an unknown UID, for example when the form was closed
                    // while the selector was open. The catch turns that into a silent return.
                    form = ConnectionHolder.Application.Forms.Item(FormUID);
                }
                catch
                {
                    return;
                }
                try
                {
                    form.Select();
                    // Freeze is paired with the finally below, so the form is unfrozen even if
                    // AddBins or the int conversion throws.
                    form.Freeze(true);
                    List<int> binsAbsEntires = evargs.Values.Select(v => Convert.ToInt32(v.Value["AbsEntry"])).ToList();
                    PickReceiptBinController.AddBins(form, binsAbsEntires, evargs.Row - 1);
                    // Add mode is kept, and any other mode switches to update so the change is
                    // saved when item "1" is pressed.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// The second data selection overload returns at once when DataSelectorHolder has no form
        /// UID. It stops without touching the selector when the form is of another type.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            if (string.IsNullOrEmpty(DataSelectorHolder.FormUid)) return;
            Form form = ConnectionHolder.Application.Forms.Item(FormUid);
            if (form.TypeEx != "CT_BinAllocReceipt") return;
            try
            {
                form.Freeze(true);
                // SortedList keys are ordered, so Keys[0] is the entry with the lowest key. Only
                // its "BinCode" is written, to column 1, row 0 of "dtBinAlloc", before the matrix
                // reloads from that data.
                if(data.Count > 0 && data[data.Keys[0]].Count > 0)
                {
                    form.DataSources.DataTables.Item("dtBinAlloc").SetValue(1, 0, (string)data[data.Keys[0]]["BinCode"]);
                    (form.Items.Item("mtxBins").Specific as Matrix).LoadFromDataSourceEx();
                }
                // The form is set to OK mode even when no data arrived.
                form.Mode = BoFormMode.fm_OK_MODE;
            } catch(Exception ex)
            {
                // Errors are shown to the user and not rethrown.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs on success and on error, so the form is always unfrozen and both selector
                // holders are disposed once the selection ends.
                form.Freeze(false);
                DataSelectorForm.Dispose();
                DataSelectorHolder.Dispose();
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only an actual change in the "Alloc" column updates the quantity. The 1-based row
            // becomes a 0-based index, as elsewhere.
            if (itemEvent.ColUID == "Alloc" && itemEvent.ItemChanged)
            {
                PickReceiptBinController.UpdateBinAllocationQuantity(itemEvent.CurrentForm, itemEvent.Row - 1);
            }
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

            // "btnClAlloc" sets Allocated to 0 on every bin of the current picked line but keeps
            // the bins, then redraws the form and marks it changed.
            if (itemEvent.ItemUID == "btnClAlloc")
            {
                BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => { b.Allocated = 0; });
                PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            // This runs before the press is processed and after the clear step above, so a clear
            // also sets update mode. If the pressed item is "1", the receipt update then runs in
            // the same event.
            if(itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE && itemEvent.ItemUID == "1")
            {
                PickReceiptBinController.UpdatePickLReceipt(itemEvent.CurrentForm);
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            PickReceiptBinController.ClearParentUDS(itemEvent.CurrentForm);
        }

        /// <summary>
        /// Applies the automatic allocation chosen in the "btnAlloc" combo button to the current
        /// picked line. Each option throws a message when no bin is found. The finally then resets
        /// the combo, and the exception still leaves the method.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ButtonCombo btn = form.Items.Item("btnAlloc").Specific;
            String val = btn.Selected.Value.Trim();
            BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
            try
            {
                if (val.Equals("Remain"))
                {
                    // "Remain" needs a real bin in the first entry. It adds RemainingQuantity to
                    // that entry, so Allocated 2 with 3 remaining becomes 5.
                    if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].BinAbsEntry == 0)
                    {
                        throw new Exception("Item is not fully allocated to bin locations; bin locations are not available or quantity exceeds the maximum");
                    }
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated += allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;

                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                if (val.Equals("DefaultBin"))
                {
                    // For "DefaultBin", a result of 0 means no default bin was found for the
                    // warehouse, and the method throws.
                    int binAbsEntry = ItemUtils.GetDefaultItemBinLocationForWarehouse(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].WhsCode, allocation.DocumentRows[allocation.CurrentPosition].ItemCode);
                    if(binAbsEntry == 0)
                    {
                        throw new Exception(string.Format("Item \"{0}\" does not have a specified default bin", allocation.DocumentRows[allocation.CurrentPosition].ItemCode));
                    }
                    // Removes every entry whose BinAbsEntry is zero or more. The whole quantity
                    // then goes to the single chosen bin, followed by a new, unset entry.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll((BinUIAllocationBins b) => b.BinAbsEntry >= 0);
                    BinUIAllocationBins bin = new BinUIAllocationBins();
                    bin.BinAbsEntry = binAbsEntry;
                    bin.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(bin);
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                if (val.Equals("LastBin"))
                {
                    // "LastBin" works like "DefaultBin", but uses the bin returned by
                    // GetItemLastBinLocation. Note that it passes ItemCode before WhsCode.
                    int binAbsEntry = ItemUtils.GetItemLastBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (binAbsEntry == 0)
                    {
                        throw new Exception(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BinLications_Quantity_Not_Allocated"));
                    }
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll((BinUIAllocationBins b) => b.BinAbsEntry >= 0);
                    BinUIAllocationBins bin = new BinUIAllocationBins();
                    bin.BinAbsEntry = binAbsEntry;
                    bin.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(bin);
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                if (val.Equals("CurrentBin"))
                {
                    // "CurrentBin" gets every bin that holds the item and throws if the list is
                    // empty.
                    List<int> binAbsEntries = ItemUtils.GetItemCurrentBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if(binAbsEntries.Count == 0)
                    {
                        throw new Exception("No item on any bin location");
                    }
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll((BinUIAllocationBins b) => b.BinAbsEntry >= 0);
                    // All found bins are added with 0 allocated, and the first one then gets the
                    // full Quantity. For bins [10, 12, 15] and quantity 5, bin 10 gets 5, bins 12
                    // and 15 get 0, and an unset entry is added last.
                    binAbsEntries.ForEach(delegate (int binAbsEntry){
                        BinUIAllocationBins bin = new BinUIAllocationBins();
                        bin.BinAbsEntry = binAbsEntry;
                        bin.Allocated = 0;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(bin);
                    });
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                if (val.Equals("CurrentAndHistorical"))
                {
                    // Same steps as "CurrentBin", with the bin list taken from
                    // GetItemCurrentAndHistoricalBinLocation.
                    List<int> binAbsEntries = ItemUtils.GetItemCurrentAndHistoricalBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (binAbsEntries.Count == 0)
                    {
                        throw new Exception("No item on any bin location");
                    }
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll((BinUIAllocationBins b) => b.BinAbsEntry >= 0);
                    binAbsEntries.ForEach(delegate (int binAbsEntry) {
                        BinUIAllocationBins bin = new BinUIAllocationBins();
                        bin.BinAbsEntry = binAbsEntry;
                        bin.Allocated = 0;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(bin);
                    });
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            } finally
            {
                // In the finally, so the combo gets its caption and options back even after a
                // throw.
                ResetButton(btn);
            }
        }

        /// <summary>
        /// Clears the combo's values by always removing index 0 until none are left. It then adds
        /// back the five option keys that OnComboSelectAfter compares against, with translated
        /// captions.
        /// </summary>
        private void ResetButton(ButtonCombo btn)
        {
            while (btn.ValidValues.Count != 0)
            {
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }

            btn.Caption = Core.Translations.Translation.GetTranslatedMessage("Bin_AutomaticAllocation");
            btn.ValidValues.Add("Remain", Core.Translations.Translation.GetTranslatedMessage("Bin_Remaining"));
            btn.ValidValues.Add("DefaultBin", Core.Translations.Translation.GetTranslatedMessage("Bin_DefaultBin"));
            btn.ValidValues.Add("LastBin", Core.Translations.Translation.GetTranslatedMessage("Bin_LastBin"));
            btn.ValidValues.Add("CurrentBin", Core.Translations.Translation.GetTranslatedMessage("Bin_CurrentBin"));
            btn.ValidValues.Add("CurrentAndHistorical", Core.Translations.Translation.GetTranslatedMessage("Bin_CurrentAndHistorical"));
            btn.ExpandType = BoExpandType.et_DescriptionOnly;
        }

        /// <summary>
        /// A link click in the "bin" column opens another form and fills a search field with that
        /// row's BinCode. It then clicks the form's search item to show the bin.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "bin")
            {
                ConnectionHolder.Application.Menus.Item("1611").Activate();
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                // If the active form is not the expected type, the method returns before the try,
                // so SetBubbleEvent(false) is never called and the default link action still runs.
                if (form.Type != 1470000002)
                {
                    return;
                }
                try
                {
                    form.Freeze(true);
                    // Find mode is set first so the value written next acts as a search term. The
                    // 1-based matrix row selects the entry in BinAllocations.
                    form.Mode = BoFormMode.fm_FIND_MODE;
                    BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                    ((EditText)(((SAPbouiCOM.Form)form).Items.Item("1470000031").Specific)).Value = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[itemEvent.Row - 1].BinCode;
                    ((SAPbouiCOM.Form)form).Items.Item("1470000004").Click(BoCellClickType.ct_Regular);
                } finally
                {
                    form.Freeze(false);
                    // Suppresses the default link action once the search form has been driven by
                    // this code.
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // Resizes only a visible form, using the layout loaded in the constructor.
            if (form.Visible)
            {
                this.formresizer.Resize(ref form);
            }
        }
    }
}
