/*
 * Handles UI events for forms of type CT_BinAllocReceipt, where picked receipt quantities are
 * spread across bin locations. Most handlers read the form's state into an allocation model
 * through PickReceiptBinController.GetUIAllocation, change the bin list of the current document
 * row's current picked entry, push it back with ReloadForm, and put the form into update mode.
 * Leaving the form in update mode matters: only then does pressing item "1" save through
 * UpdatePickLReceipt. Bins are added from a choose-from-list, from the data selector, or from the
 * automatic allocation choices on the btnAlloc button combo. Closing the form clears the parent
 * form's user data source.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Database;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using System.IO;
using CylaLia.ProcessForce.Core.Database.TableHelpers;
using CylaLia.ProcessForce.Core.Database;
using CylaLia.ProcessForce.Core.Database.TableHelpers.BinAllocations;
using CylaLia.ProcessForce.Database.Constants;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{
    /// <summary>
    /// Both attributes and HandleEvent use the same form type string, so keep all three in step if
    /// the form type changes.
    /// </summary>
    [EnableEvent("CT_BinAllocReceipt")]
    [ApplyFilter("CT_BinAllocReceipt")]
    internal class PickReceiptBinAllocationsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Resize layout is loaded once, when the handler is built, and reused for every resize
        /// event.
        /// </summary>
        public PickReceiptBinAllocationsEventHandler()
        {
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The XML path is resolved against the process's current working directory, so the
                // layout file must be reachable from there. Any failure while building
                // FormResizeInfo propagates out of the constructor.
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/PickReceiptSelectors/BinAllocations/PickReceiptBinAllocationsForm.xml"));

            }
            catch (Exception e)
            {

                    throw;
            }

        }
        /// <summary>
        /// Returns true only for CT_BinAllocReceipt, so the overrides below run only for that form
        /// type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {          
                return itemEvent.FormTypeEx == "CT_BinAllocReceipt";
            }
            catch (Exception e)
            {

                    throw;
            }
        }

        /// <summary>
        /// Runs after the press that OnItemPressedBefore already acted on. It puts back the
        /// unpressed picture and calls Move with Direction.NONE.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "up")
                {
                    var pb = (itemEvent.CurrentForm.Items.Item("up").Specific as SAPbouiCOM.PictureBox);
                    pb.Picture = "UP_TRIANGLE";
                    PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.NONE);
                }

                if (itemEvent.ItemUID == "down")
                {
                    var pb = (itemEvent.CurrentForm.Items.Item("down").Specific as SAPbouiCOM.PictureBox);
                    pb.Picture = "DOWN_TRIANGLE";
                    PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.NONE);
                }

            }
            catch (Exception e)
            {

                    throw;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
              
            }
            catch (Exception e)
            {

                    throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
              
            }
            catch (Exception e)
            {

                    throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                IChooseFromListEvent cflEvent = itemEvent.CFL_Event;

                // Acts only when at least one row was chosen and the form is not in find mode.
                if (cflEvent != null && cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0 && oForm.Mode != BoFormMode.fm_FIND_MODE)
                {
                    if (cflEvent.ChooseFromListUID == "CFL_Bins")
                    {
                        List<int> binAbsEntries = new List<int>();
                        // Only the first selected row's AbsEntry is taken, even if the list
                        // returned several rows.
                        binAbsEntries.Add(cflEvent.SelectedObjects.GetValue("AbsEntry", 0));
                        // itemEvent.Row is the 1-based matrix row, so subtracting one gives the
                        // zero-based index; for example, row 3 becomes index 2.
                        PickReceiptBinController.AddBins(oForm, binAbsEntries, itemEvent.Row - 1);
                    }
                }
            }
            catch (Exception e)
            {

                        throw;
            }
        }

        /// <summary>
        /// Handles results from the data selector, which can return several bins at once, unlike
        /// the single bin taken from the choose-from-list.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                if (evargs.MasterFormTypeEx == "CT_BinAllocReceipt")
                {
                    if (evargs.Values != null && evargs.Values.Count > 0)
                    {
                        SAPbouiCOM.Form oForm;
                        try
                        {
                            // If the form can no longer be found, Item throws and the handler
                            // returns quietly without applying the selection.
                            oForm = ConnectionHolder.Application.Forms.Item(FormUID);
                        }

                        catch
                        {
                            return;
                        }

                        try
                        {
                            oForm.Select();
                            // Freezing stops the form from redrawing during the update; the
                            // finally block always unfreezes it, even if AddBins throws.
                            oForm.Freeze(true);
                            // Each selected value's AbsEntry is converted with Convert.ToInt32. A
                            // value that is not numeric throws here, before any bin is added.
                            List<int> binAbsEntries = evargs.Values.Select(v => Convert.ToInt32(v.Value["AbsEntry"])).ToList();
                            PickReceiptBinController.AddBins(oForm, binAbsEntries, evargs.Row - 1);
                            
                            // Add mode is left as it is. Any other mode becomes update mode, so
                            // the next press of item "1" saves the change.
                            if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        finally
                        {
                            oForm.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception e)
            {

                    throw;
            }
        }

        /// <summary>
        /// Applies only while DataSelectorHolder holds a form UID, meaning a data selector session
        /// is still open.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
                {
                    var oForm = ConnectionHolder.Application.Forms.Item(FormUid);
                    if (oForm.TypeEx == "CT_BinAllocReceipt")
                    {
                        try
                        {
                            oForm.Freeze(true);
                            // Only the first entry of the sorted list is used, the one with the
                            // lowest key. Its BinCode goes into column 1, row 0 of dtBinAlloc, and
                            // the matrix is then reloaded from that table.
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                            {
                                oForm.DataSources.DataTables.Item("dtBinAlloc").SetValue(1, 0, (string)data[data.Keys[0]]["BinCode"]);
                                (oForm.Items.Item("mtxBins").Specific as Matrix).LoadFromDataSourceEx(false);
                            }
                            // The form is set to OK mode whether or not any data was applied.
                            oForm.Mode = BoFormMode.fm_OK_MODE;
                        }
                        catch (Exception ex)
                        {
                            // Errors here are shown to the user and registered rather than
                            // rethrown.
                            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        }
                        finally
                        {
                            // The form is unfrozen and the selector objects are disposed in
                            // finally, so the selector session ends even after an error.
                            oForm.Freeze(false);
                            DataSelectorForm.Dispose();
                            DataSelectorHolder.Dispose();
                        }
                    }
                }
            }
            catch (Exception e)
            {

                    throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only an actual change in the Alloc column triggers a recalculation; validating
                // an unchanged cell does nothing.
                if (itemEvent.ColUID=="Alloc")
                {
                    if (itemEvent.ItemChanged)
                    {
                        // The 1-based event row is converted to the zero-based allocation index.
                        PickReceiptBinController.UpdateBinAllocationQuantity(itemEvent.CurrentForm,itemEvent.Row-1);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Navigation runs in the before-event: the pictures switch to their pressed state and Move
        /// is called with UP or DOWN.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "up")
                {
                    var pb = (itemEvent.CurrentForm.Items.Item("up").Specific as SAPbouiCOM.PictureBox);
                    pb.Picture = "UP_TRIANGLE_PRESSED";
                    PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.UP);
                }

                if (itemEvent.ItemUID == "down")
                {
                    var pb = (itemEvent.CurrentForm.Items.Item("down").Specific as SAPbouiCOM.PictureBox);
                    pb.Picture = "DOWN_TRIANGLE_PRESSED";
                    PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.DOWN);
                }

                if (itemEvent.ItemUID == "btnClAlloc")
                {
                    var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                    // Clearing keeps every bin entry of the current picked entry and only sets its
                    // Allocated value to zero.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => b.Allocated = 0);
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation); ;
                    itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }

                // The save runs in the before-event of item "1" and only in update mode, so it
                // happens before the form processes the press itself.
                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    
                    if (itemEvent.ItemUID == "1")
                    {
                        PickReceiptBinController.UpdatePickLReceipt(itemEvent.CurrentForm);
                    }
                }
            }
            catch (Exception e)
            {

                    throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs after close and clears the parent form's user data source.
                PickReceiptBinController.ClearParentUDS(itemEvent.CurrentForm);
            }
            catch (Exception e)
            {

                    throw;
            }           
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var oForm = itemEvent.CurrentForm;

                var btn = oForm.Items.Item("btnAlloc").Specific as ButtonCombo;
                // The trimmed key must match one of the five keys that ResetButton adds.
                var automaticAllocationType = btn.Selected.Value.Trim();
                var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                // The finally block resets the combo even when a branch throws, so the button's
                // caption and choices are always restored.
                try
                {
                    if (automaticAllocationType.Equals("Remain"))
                    {
                        // Remaining quantity can only be added to an existing first bin; an
                        // AbsEntry of 0 means no bin is set there.
                        if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].BinAbsEntry == 0)
                        {
                            throw new Exception("Item is not fully allocated to bin locations; bin locations are not available or quantity exceeds the maximum");
                        }

                        // Example: if the first bin holds 6 and RemainingQuantity is 4, the first
                        // bin becomes 10.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated += allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;
                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }

                    if (automaticAllocationType.Equals("DefaultBin"))
                    {
                        // A return value of 0 means the item has no default bin for the row's
                        // warehouse.
                        var defaultBinAbsEntry = ItemUtils.GetDefaultItemBinLocationForWarehouse(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].WhsCode, allocation.DocumentRows[allocation.CurrentPosition].ItemCode);
                        if (defaultBinAbsEntry == 0)
                        {
                            throw new Exception($"Item \"{allocation.DocumentRows[allocation.CurrentPosition].ItemCode}\" does not have a specified default bin");
                        }
                        // RemoveAll drops every entry whose AbsEntry is zero or positive, which
                        // includes blank entries. Only entries with a negative AbsEntry remain.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                        var binAllocation = new BinUIAllocationBins();
                        binAllocation.BinAbsEntry = defaultBinAbsEntry;
                        // The whole picked quantity goes to the default bin.
                        binAllocation.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(binAllocation);
                        // After the real bin, a default-constructed entry is appended so the list
                        // ends with a blank entry.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }

                    if (automaticAllocationType.Equals("LastBin"))
                    {
                        // This lookup takes the item code before the warehouse code, the reverse
                        // of the default-bin lookup above.
                        var lastBin = ItemUtils.GetItemLastBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                        // A return value of 0 means no last bin was found, and a translated
                        // message is raised.
                        if (lastBin == 0)
                        {
                            throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_BinLications_Quantity_Not_Allocated"));
                        }
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                        var binAllocation = new BinUIAllocationBins();
                        binAllocation.BinAbsEntry = lastBin;
                        binAllocation.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(binAllocation);
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }

                    if (automaticAllocationType.Equals("CurrentBin"))
                    {
                        // May return several bins. An empty list aborts the allocation before the
                        // existing entries are removed.
                        var currentBins = ItemUtils.GetItemCurrentBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                        if (currentBins.Count == 0)
                        {
                            throw new Exception("No item on any bin location");
                        }
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                        // Every current bin is added with zero allocated, in the order returned.
                        currentBins.ForEach(binAbsEntry =>
                        {
                            var binAllocation = new BinUIAllocationBins();
                            binAllocation.BinAbsEntry = binAbsEntry;
                            binAllocation.Allocated = 0;
                            allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(binAllocation);
                        });
                        // The whole picked quantity goes to the first bin found. Example: bins
                        // [12, 15] and Quantity 8 give 12 with 8, 15 with 0, then a blank entry.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }

                    if (automaticAllocationType.Equals("CurrentAndHistorical"))
                    {
                        // Works like the current-bin branch but over current and historical bins.
                        // An empty result aborts the allocation before the existing entries are
                        // removed.
                        var curentAndHistoricalBins = ItemUtils.GetItemCurrentAndHistoricalBinLocation(string.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                        if (curentAndHistoricalBins.Count == 0)
                        {
                            throw new Exception("No item on any bin location");
                        }
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                        curentAndHistoricalBins.ForEach(binAbsEntry =>
                        {
                            var binAllocation = new BinUIAllocationBins();
                            binAllocation.BinAbsEntry = binAbsEntry;
                            binAllocation.Allocated = 0;
                            allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(binAllocation);
                        });
                        // As in the current-bin branch, the first listed bin receives the full
                        // quantity and the others stay at zero.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }

                finally
                {
                    ResetButton(btn);
                }
            }
            catch (Exception e)
            {

                    throw;
            }
        }

        /// <summary>
        /// Rebuilds the automatic allocation combo from scratch with translated captions.
        /// </summary>
        private void ResetButton(ButtonCombo btn)
        {
            // Removing index 0 until the count reaches zero empties the list, since the remaining
            // values shift down after each removal.
            while (btn.ValidValues.Count != 0)
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            btn.Caption = Translation.GetTranslatedMessage("Bin_AutomaticAllocation");
            // These keys are the strings OnComboSelectAfter compares against; change both places
            // together.
            btn.ValidValues.Add("Remain", Translation.GetTranslatedMessage("Bin_Remaining"));
            btn.ValidValues.Add("DefaultBin", Translation.GetTranslatedMessage("Bin_DefaultBin"));
            btn.ValidValues.Add("LastBin", Translation.GetTranslatedMessage("Bin_LastBin"));
            btn.ValidValues.Add("CurrentBin", Translation.GetTranslatedMessage("Bin_CurrentBin"));
            btn.ValidValues.Add("CurrentAndHistorical", Translation.GetTranslatedMessage("Bin_CurrentAndHistorical"));
            // Only descriptions are shown, so the user sees translated text and never the keys.
            btn.ExpandType = BoExpandType.et_DescriptionOnly;
        }

        /// <summary>
        /// A link press in the bin column opens another form through menu "1611" and searches it
        /// for the row's bin code.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ColUID == "bin")
                {
                    ConnectionHolder.Application.Menus.Item("1611").Activate();
                    var allocate_form = ConnectionHolder.Application.Forms.ActiveForm;
                    // If the active form is not the expected type, the handler returns, and the
                    // default link behaviour is not cancelled.
                    if (allocate_form.Type != 1470000002)
                        return;

                    try
                    {
                        allocate_form.Freeze(true);
                        // Find mode is set before the bin code is entered, so the following click
                        // runs a search.
                        allocate_form.Mode = BoFormMode.fm_FIND_MODE;
                        var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                        ((EditText)allocate_form.Items.Item("1470000031").Specific).Value = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[itemEvent.Row - 1].BinCode;
                        allocate_form.Items.Item("1470000004").Click(BoCellClickType.ct_Regular);
                    }
                    finally
                    {
                        allocate_form.Freeze(false);
                        // The bubble event is cancelled in finally, so the default link action is
                        // suppressed even if the lookup fails.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception e)
            {

                    throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var oForm = itemEvent.CurrentForm;
                // Resizing is skipped while the form is hidden.
                if (oForm.Visible)
                    formresizer.Resize(ref oForm);
            }
            catch (Exception e)
            {

                    throw;
            }
        }
    }
}
