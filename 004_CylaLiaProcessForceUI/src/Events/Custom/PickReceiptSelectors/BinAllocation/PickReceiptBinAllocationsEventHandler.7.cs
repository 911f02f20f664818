/*
 * Handles the events of forms of type "CT_BinAllocReceipt", where quantities of picked document
 * lines are spread across bin locations. Button presses, choose-from-list picks, data selector
 * results, matrix validation, the auto-allocation combo and matrix links are turned into calls on
 * PickReceiptBinController. That controller supplies the allocation model through GetUIAllocation
 * and redraws the form from it through ReloadForm. Most edits work on the picked line at
 * allocation.CurrentPosition and PickedCurrentPosition, change its BinAllocations list, reload the
 * form and switch it to update mode, so that pressing item "1" later saves through
 * UpdatePickLReceipt. The outer catch blocks rethrow unchanged, keeping the original stack trace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.BOMChange;
using CylaLia.ProcessForce.UI.Menu.Custom.Reports;
using CylaLia.ProcessForce.UI.Forms.Custom.Reports;
using CylaLia.ProcessForce.UI.Forms.Custom.Reports.LabourEfficiencyForOperation;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model;


namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{
    /// <summary>
    /// The same form type string is compared in HandleEvent and in both OnDataSelectionAfter
    /// overloads, so renaming it means changing every occurrence.
    /// </summary>
    [EnableEvent("CT_BinAllocReceipt")]
    [ApplyFilter("CT_BinAllocReceipt")]
    class PickReceiptBinAllocationsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// The resize layout is loaded when the handler is built, so a missing or unreadable layout
        /// file makes construction fail.
        /// </summary>
        public PickReceiptBinAllocationsEventHandler()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
      
      
            try
            {       
                // The path is resolved against Environment.CurrentDirectory, so it depends on the
                // process working directory and not on where the assembly lives; formresizer is
                // later used by OnFormResizeAfter.
                formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/PickReceiptSelectors/BinAllocations/PickReceiptBinAllocationsForm.xml"));
            }
            catch (Exception exc)
            {
      
          
          
                throw;
            }
        }

        #region IEvent Members

        /// <summary>
        /// Returns true only for the "CT_BinAllocReceipt" form type; the surrounding try/catch only
        /// rethrows and never changes the result.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
    
           
            try {
            return (itemEvent.FormTypeEx == "CT_BinAllocReceipt");}
            catch (Exception exc)
            {
      
          
          
                throw;
            }
        }

        #endregion
        #region ButtonClick Members

        /// <summary>
        /// Works as a pair with OnItemPressedBefore: that handler shows the pressed arrow picture
        /// and moves UP or DOWN, and this one restores the normal picture and calls Move with
        /// Direction.NONE once the press has completed.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
    
            
            try {
            if (itemEvent.ItemUID == "up")
            {
                
                (itemEvent.CurrentForm.Items.Item("up").Specific as PictureBox).Picture = "UP_TRIANGLE";
                PickReceiptBinController.Move( itemEvent.CurrentForm, Direction.NONE);
            }
            if (itemEvent.ItemUID == "down")
            {
                
                (itemEvent.CurrentForm.Items.Item("down").Specific as PictureBox).Picture = "DOWN_TRIANGLE";
                PickReceiptBinController.Move( itemEvent.CurrentForm, Direction.NONE);
            }
            }
            catch (Exception exc)
            {
      
          
          
                throw;
            }

        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
    
            
            try {
            }
            catch (Exception exc)
            {
      
      
          
                throw;
            }
        }

        #endregion ButtonClick Members

        #region ComboBox Members

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
    
            
            try {
   
            }
            catch (Exception exc)
            {
      
          
          
                throw;
            }
        }

        /// <summary>
        /// Runs only when the "CFL_Bins" list returned at least one row and the form is not in find
        /// mode.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
    
            
            try {
            Form f = itemEvent.CurrentForm;
            ChooseFromListEvent cfl = itemEvent.CFL_Event;

            if (cfl != null && cfl.SelectedObjects != null && cfl.SelectedObjects.Rows.Count > 0 && f.Mode != BoFormMode.fm_FIND_MODE && cfl.ChooseFromListUID == "CFL_Bins")
            {

                List<int> binAbsEntries = new List<int>();
                // Only row 0 of the selection is used, so picking several bins here adds just the
                // first one.
                binAbsEntries.Add(cfl.SelectedObjects.GetValue("AbsEntry", 0));
                // itemEvent.Row is 1-based and the controller takes a 0-based index, so a pick on
                // matrix row 3 passes 2.
                PickReceiptBinController.AddBins(f, binAbsEntries, itemEvent.Row - 1);
            }
            }
            catch (Exception exc)
            {
      
          
          
                throw;
            }
        }
        #endregion ComboBox Members

        #region DataEvent Members

        /// <summary>
        /// Receives selections from the data selector, which can return several bins at once, and
        /// adds all of them in one AddBins call.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
    
            
            try {
            if (evargs.MasterFormTypeEx == "CT_BinAllocReceipt" && evargs.Values != null)
            {
                // An empty selection changes nothing, and the form mode is left as it is.
                if (evargs.Values.Count == 0) 
                    return;
                Form form;
                try
                {
                    // If the form is no longer open, Forms.Item throws; the untyped catch swallows
                    // that and the selection is dropped silently.
                    form = Connection.ConnectionHolder.Application.Forms.Item(FormUID);
                }
                catch
                {
                    return;
                }
                try
                {
                    form.Select();
                    // Freeze is undone in the finally block, so the form is unfrozen even when
                    // conversion or AddBins throws.
                    form.Freeze(true);
                    // Each selected value must carry an "AbsEntry" key that Convert.ToInt32 can
                    // parse; a missing key or non-numeric value throws and aborts the whole batch.
                    List<int> binAbsEntries = new List<int>(evargs.Values.Select(v => Convert.ToInt32(v.Value["AbsEntry"])).ToList());
                    PickReceiptBinController.AddBins(form, binAbsEntries, evargs.Row - 1);
                    // Add mode is kept; any other mode becomes update, which is the mode
                    // OnItemPressedBefore needs before it will save on button "1".
                    if(form.Mode != BoFormMode.fm_ADD_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    form.Freeze(false);

                }
            }
            }
            catch (Exception exc)
            {
      
      
          
                throw;
            }
        }

        /// <summary>
        /// Unlike the overload above, this one runs only while DataSelectorHolder.FormUid is set,
        /// and it does not catch a missing form, so Forms.Item failing reaches the outer rethrow.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
    
            
            try {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                Form f = ConnectionHolder.Application.Forms.Item(FormUid);
                if (f.TypeEx == "CT_BinAllocReceipt")
                {
                    try
                    {
                        f.Freeze(true);
                        // Only the first entry of the sorted list, the one with the lowest key, is
                        // used; its "BinCode" goes to column 1, row 0 of "dtBinAlloc", and the
                        // matrix is reloaded from that table.
                        if (data.Count > 0&& data[data.Keys[0]].Count > 0)
                        {
                            f.DataSources.DataTables.Item("dtBinAlloc").SetValue(1, 0, data[data.Keys[0]]["BinCode"]);
                            (f.Items.Item("mtxBins").Specific as Matrix).LoadFromDataSourceEx();
                        }
                        // OK mode is set even when the data was empty and nothing was loaded.
                        f.Mode = BoFormMode.fm_OK_MODE;
                    }
                    catch (Exception exc)
                    {
                        // Errors inside the load are shown to the user instead of being rethrown.
                        ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                    }
                    finally
                    {
                        // The selector form and holder are disposed in finally, so their state is
                        // cleared whether the load succeeded or failed.
                        f.Freeze(false);
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
            }
            catch (Exception exc)
            {
      
      
          
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
    
            
            try {
            // Reacts only to edits in the "Alloc" column that actually changed the value; Row - 1
            // turns the 1-based matrix row into the controller's 0-based index.
            if (itemEvent.ColUID == "Alloc" && itemEvent.ItemChanged==true)
            {
                PickReceiptBinController.UpdateBinAllocationQuantity(itemEvent.CurrentForm,itemEvent.Row-1);
            }
            }
            catch (Exception exc)
            {
      
          
          
                throw;
            }
        }
        #endregion

        #region ItemEvent Members


    
        /// <summary>
        /// Handles presses before the platform processes them, so the save on button "1" sees the
        /// mode the form had before the press.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
    
            
            try {
            if (itemEvent.ItemUID == "up")
            {
                (itemEvent.CurrentForm.Items.Item("up").Specific as PictureBox).Picture = "UP_TRIANGLE_PRESSED";
                PickReceiptBinController.Move( itemEvent.CurrentForm, Direction.UP);
            }
            if (itemEvent.ItemUID == "down")
            {
                (itemEvent.CurrentForm.Items.Item("down").Specific as PictureBox).Picture = "DOWN_TRIANGLE_PRESSED";
                PickReceiptBinController.Move( itemEvent.CurrentForm, Direction.DOWN);
            }
            if (itemEvent.ItemUID == "btnClAlloc")
            {
                var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                // Sets Allocated to 0 on every bin of the current picked line but keeps the bin
                // entries themselves; the form is reloaded from the changed model before the mode
                // is set.
                allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => b.Allocated = 0);

                PickReceiptBinController.ReloadForm(itemEvent.CurrentForm,allocation);
                itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }

            // Saving happens only in update mode, the mode the editing paths in this class set
            // after changing the model.
            if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE && itemEvent.ItemUID == "1")
            {
                PickReceiptBinController.UpdatePickLReceipt(itemEvent.CurrentForm);
            }

            }
            catch (Exception exc)
            {
      
          
          
                throw;
            }
        }
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
    
            
            try {
            // The controller clears the parent form's user data sources after this form closes.
            PickReceiptBinController.ClearParentUDS(itemEvent.CurrentForm);
            }
            catch (Exception exc)
            {
      
          
          
                throw;
            }
        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
    
            
            try {
            Form f = itemEvent.CurrentForm;
            var btn = f.Items.Item("btnAlloc").Specific as SAPbouiCOM.ButtonCombo;
            // The trimmed value is compared with the keys that ResetButton adds; a value matching
            // none of them changes nothing, but the button is still reset.
            string autoAllocationMethod = btn.Selected.Value.Trim();

            // The model is read once and each branch changes its current picked line in place
            // before calling ReloadForm.
            var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
            try
            {
                if (autoAllocationMethod.Equals("Remain"))
                {
                    // Needs a bin in the first entry; an AbsEntry of 0 there counts as not
                    // allocated, and an empty list makes the index throw.
                    if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].BinAbsEntry == 0) {
                        throw new Exception("Item is not fully allocated to bin locations; bin locations are not available or quantity exceeds the maximum");
                    }
                    // Adds the line's RemainingQuantity to the first bin; for example, 4 already
                    // allocated plus 6 remaining gives 10.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated +=allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;

                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                if (autoAllocationMethod.Equals("DefaultBin"))
                {

                    // The arguments here are in warehouse, item order, whereas the LastBin and
                    // CurrentBin calls below pass item, then warehouse.
                    int defaultBinAbsEntry = ItemUtils.GetDefaultItemBinLocationForWarehouse(String.Empty, allocation.DocumentRows[allocation.CurrentPosition].WhsCode, allocation.DocumentRows[allocation.CurrentPosition].ItemCode);
                    if (defaultBinAbsEntry == 0)
                    {
                        throw new Exception(string.Format("Item \"{0}\" does not have a specified default bin", allocation.DocumentRows[allocation.CurrentPosition].ItemCode));
                    }
                    // Removes every entry whose AbsEntry is 0 or above, including blank rows;
                    // entries with a negative AbsEntry stay.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b=>b.BinAbsEntry>=0);

                    var newAllocatoin = new BinUIAllocationBins()
                    {
                        BinAbsEntry = defaultBinAbsEntry,
                        Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity
                    };
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(newAllocatoin);
                    // For a quantity of 12 and default bin 57, the list becomes [57 with 12,
                    // default entry]; each auto method ends the list with a default
                    // BinUIAllocationBins.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                if (autoAllocationMethod.Equals("LastBin"))
                {
                    // Same pattern as DefaultBin: the whole quantity goes to one bin, here the
                    // last bin location the item was in.
                    int lastBinLocationAbsEntry = ItemUtils.GetItemLastBinLocation(String.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (lastBinLocationAbsEntry==0)
                    {
                        throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_BinLications_Quantity_Not_Allocated"));
                    }
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);

                    var newAllocatoin = new BinUIAllocationBins()
                    {
                        BinAbsEntry = lastBinLocationAbsEntry,
                        Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity
                    };
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(newAllocatoin);
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                if (autoAllocationMethod.Equals("CurrentBin"))
                {
                    // Every current bin is added with 0, then the whole quantity is put on index
                    // 0.
                    List<int> currentBinLocationAbsEntries = ItemUtils.GetItemCurrentBinLocation(String.Empty,allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (currentBinLocationAbsEntries.Count == 0)
                    {
                        throw new Exception("No item on any bin location");
                    }
                     allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);

                     currentBinLocationAbsEntries.ForEach(binAbsEntry =>
                    {
                        var newAllocatoin = new BinUIAllocationBins()
                        {
                            BinAbsEntry = binAbsEntry,
                            Allocated = 0
                        };
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(newAllocatoin);
                    });

                    // Index 0 is the first entry left after RemoveAll, so a surviving
                    // negative-AbsEntry entry would receive the quantity ahead of the new bins.
                    // With only new bins [5, 9] and quantity 8, the list becomes [5 with 8, 9 with
                    // 0, default entry].
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                if (autoAllocationMethod.Equals("CurrentAndHistorical"))
                {
                    // Same steps as CurrentBin, but with bins drawn from both current stock and
                    // history.
                    List<int> currentAndHistoricalBinLocationAbsEntries = ItemUtils.GetItemCurrentAndHistoricalBinLocation(String.Empty, allocation.DocumentRows[allocation.CurrentPosition].ItemCode, allocation.DocumentRows[allocation.CurrentPosition].WhsCode);
                    if (currentAndHistoricalBinLocationAbsEntries.Count == 0)
                    {
                        throw new Exception("No item on any bin location");
                    }
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);

                    currentAndHistoricalBinLocationAbsEntries.ForEach(binAbsEntry =>
                    {
                        var newAllocatoin = new BinUIAllocationBins()
                        {
                            BinAbsEntry = binAbsEntry,
                            Allocated = 0
                        };
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(newAllocatoin);
                    });

                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            finally
            {
                // Runs in finally, so the combo gets its caption and options back even when a
                // branch throws one of its messages.
                ResetButton(btn);
            }

            }
            catch (Exception exc)
            {
      
          
          
                throw;
            }
           
        }

        /// <summary>
        /// Rebuilds the combo after each use: it removes index 0 until no values are left, then
        /// restores the translated caption and the five options.
        /// </summary>
        void ResetButton(SAPbouiCOM.ButtonCombo btn)
        {
            while (btn.ValidValues.Count != 0)
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
                btn.Caption = Translation.GetTranslatedMessage("Bin_AutomaticAllocation");
            // These keys must match the strings compared in OnComboSelectAfter; renaming one on
            // only one side silently disables that method.
            btn.ValidValues.Add("Remain", Translation.GetTranslatedMessage("Bin_Remaining"));
            btn.ValidValues.Add("DefaultBin", Translation.GetTranslatedMessage("Bin_DefaultBin"));
            btn.ValidValues.Add("LastBin", Translation.GetTranslatedMessage("Bin_LastBin"));
            btn.ValidValues.Add("CurrentBin", Translation.GetTranslatedMessage("Bin_CurrentBin"));
            btn.ValidValues.Add("CurrentAndHistorical", Translation.GetTranslatedMessage("Bin_CurrentAndHistorical"));
            // Description-only display shows the translated texts instead of the keys.
            btn.ExpandType = BoExpandType.et_DescriptionOnly;
        }

        /// <summary>
        /// For the "bin" column, opens a form through menu "1611" and searches it for the bin code
        /// of the clicked row.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
    
            
            try {
            if (itemEvent.ColUID == "bin")
            {
                ConnectionHolder.Application.Menus.Item("1611").Activate();
                Form addView = ConnectionHolder.Application.Forms.ActiveForm;
                // Continues only when the opened active form has this type; otherwise it returns
                // before the try, so SetBubbleEvent is not called.
                if (addView.Type != 1470000002)
                    return;
                try
                {
                    addView.Freeze(true);
                    addView.Mode = BoFormMode.fm_FIND_MODE;
                    var allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                    ((SAPbouiCOM.EditText)addView.Items.Item("1470000031").Specific).Value = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[itemEvent.Row - 1].BinCode;
                    addView.Items.Item("1470000004").Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                }
                finally
                {
                    addView.Freeze(false);
                    // Runs in finally, so once the expected form is open the event is stopped from
                    // bubbling even if filling the search field fails.
                    SetBubbleEvent(false);
                }
            }
            }
            catch (Exception exc)
            {
      
          
          
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
    
            
            try {
            Form f = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden; it is applied with the layout loaded
            // in InitializeFormResizeInfo.
            if (f.Visible)
            {
                formresizer.Resize(ref f);
            }
            }
            catch (Exception exc)
            {
      
          
          
                throw;
            }
        }
        #endregion
    }
}
