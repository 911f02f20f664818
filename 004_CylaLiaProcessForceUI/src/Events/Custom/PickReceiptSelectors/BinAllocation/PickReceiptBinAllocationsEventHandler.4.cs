/*
 * Handles SAP Business One UI events for forms of type "CT_BinAllocReceipt", where picked
 * quantities of document rows are spread over bin locations. Most handlers either pass the form to
 * a PickReceiptBinController method, or get the BinUIAllocation model with GetUIAllocation, change
 * the bins of the current picked entry and write the model back with ReloadForm. In that model,
 * CurrentPosition selects the document row and PickedCurrentPosition selects the picked entry
 * within it. Several handlers put the form into update mode, and in update mode pressing item "1"
 * saves through UpdatePickLReceipt. A layout read from an XML file in the constructor drives
 * resizing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Tools.BinLocations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Logging;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.UI;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{
    /// <summary>
    /// The attributes name the same form type that HandleEvent checks at runtime.
    /// </summary>
    [EnableEvent("CT_BinAllocReceipt")]
    [ApplyFilter("CT_BinAllocReceipt")]
    class PickReceiptBinAllocationsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The layout is loaded here so that formresizer is already set when OnFormResizeAfter
        /// first runs.
        /// </summary>
        public PickReceiptBinAllocationsEventHandler()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is built from Environment.CurrentDirectory, so the XML is found
                // relative to the process working directory. Any exception from FormResizeInfo is
                // rethrown, so creating the handler fails.
                formresizer = new FormResizeInfo(System.IO.Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/PickReceiptSelectors/BinAllocations/PickReceiptBinAllocationsForm.xml"));
            }
            catch (Exception er)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when the event's form type is "CT_BinAllocReceipt", and false for
        /// every other form.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool bubble = true;
            try
            {
                bubble = itemEvent.FormTypeEx == "CT_BinAllocReceipt";
            }
            catch (Exception er)
            {
                throw;
            }
            return bubble;
        }

        #region Buttons events
        /// <summary>
        /// Runs after the press started in OnItemPressedBefore. It puts back the normal triangle
        /// picture and calls Move with Direction.NONE, after the UP or DOWN move done in the before
        /// phase.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try 
	        {
                if (itemEvent.ItemUID == "up")
                {
                    (itemEvent.CurrentForm.Items.Item("up").Specific as SAPbouiCOM.PictureBox).Picture = "UP_TRIANGLE";
                    PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.NONE);
                }

                if (itemEvent.ItemUID == "down")
                {
                    (itemEvent.CurrentForm.Items.Item("down").Specific as SAPbouiCOM.PictureBox).Picture = "DOWN_TRIANGLE";
                    PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.NONE);
                }
            }
            catch (Exception er)
            {
                throw;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception er)
            {
                throw;
            }
        }

        #endregion

        #region ChooseFromList
        /// <summary>
        /// Narrows CFL_Bins to the warehouse typed in tbxWhsCode before the list opens.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                SAPbouiCOM.ChooseFromListEvent cflEven = (itemEvent.CFL_Event);
                SAPbouiCOM.Items items = form.Items;
                SAPbouiCOM.EditText editText = items.Item("tbxWhsCode").Specific as SAPbouiCOM.EditText;

                SAPbouiCOM.ChooseFromList oCFL = form.ChooseFromLists.Item("CFL_Bins");

                try
                {
                    if (cflEven.ChooseFromListUID == "CFL_Bins")
                    {
                        string whsCode = editText.Value.Trim();
                        // If the warehouse box is blank, SetConditions is not called, so whatever
                        // conditions the CFL already had stay in place.
                        if (!string.IsNullOrEmpty(whsCode))
                        {
                            // A fresh Conditions object holds exactly one condition, WhsCode equal
                            // to the typed code, and it replaces the CFL's earlier conditions.
                            SAPbouiCOM.Conditions oConditions = new SAPbouiCOM.Conditions() as SAPbouiCOM.Conditions;
                            SAPbouiCOM.Condition oCondition = oConditions.Add();
                            oCondition.Alias = "WhsCode";
                            oCondition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                            oCondition.CondVal = whsCode;
                            oCFL.SetConditions(oConditions);
                        }
                    }
                }
                finally
                {
                    // Runs in finally, so these COM wrappers are released even when a lookup above
                    // throws. The form is not in the list.
                    Memory.ReleaseComObject(oCFL, editText, items, cflEven);
                }
            }
            catch (Exception er)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                // Acts only when at least one object was chosen, the form is not in find mode and
                // the list is CFL_Bins.
                if (cflEvent != null
                    && cflEvent.SelectedObjects != null
                    && cflEvent.SelectedObjects.Rows.Count > 0
                    && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE
                    && cflEvent.ChooseFromListUID == "CFL_Bins")
                {
                    List<int> addBinsResult = new List<int>();

                    // Only row 0 of the selection is read, so only one bin is added even when
                    // several rows were chosen.
                    addBinsResult.Add(cflEvent.SelectedObjects.GetValue("AbsEntry", 0));

                    // itemEvent.Row is the 1-based matrix row and the controller takes a 0-based
                    // index, so row 3 becomes 2.
                    PickReceiptBinController.AddBins(form, addBinsResult, itemEvent.Row - 1);
                }
            }
            catch (Exception er)
            {
                throw;
            }
        }

        #endregion

        #region Data Seletion
        /// <summary>
        /// Handles the data selector path for this form type. It returns at once when the selector
        /// sent no values.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                if (evargs.MasterFormTypeEx == "CT_BinAllocReceipt" && evargs.Values != null)
                {
                    if (evargs.Values.Count == 0) return;
                    SAPbouiCOM.Form frm = null;
                    try
                    {
                        // If no form with this UID is open anymore, Item throws and the handler
                        // returns without doing anything.
                        frm = ConnectionHolder.Application.Forms.Item(FormUID);
                    }
                    catch { return; }
                    try
                    {
                        frm.Select();
                        // The form is frozen while bins are added, and finally unfreezes it even
                        // when AddBins throws.
                        frm.Freeze(true);
                        // Each selected value's "AbsEntry" becomes an int, so several bins can be
                        // added in one pass, unlike the CFL path. A value that can't be converted
                        // throws before AddBins runs.
                        List<int> addBinsResult = evargs.Values.Select(v => Convert.ToInt32(v.Value["AbsEntry"])).ToList();
                        PickReceiptBinController.AddBins(frm, addBinsResult, evargs.Row - 1);
                        // A form in add mode stays in add mode. Any other mode becomes update
                        // mode, so the change is saved through item "1".
                        if (frm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        {
                            frm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                }
            }
            catch (Exception er)
            {
                throw;
            }
        }

        /// <summary>
        /// Works only while DataSelectorHolder.FormUid is set. It takes the entry with the lowest
        /// key in the sorted list, writes its "BinCode" into column 1, row 0 of dtBinAlloc and
        /// redraws mtxBins from that table.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
                {
                    // This lookup is outside the inner try, so a missing form throws out of the
                    // handler and the selector is not disposed.
                    SAPbouiCOM.Form frm = ConnectionHolder.Application.Forms.Item(FormUid);
                    if (frm.TypeEx == "CT_BinAllocReceipt")
                    {
                        try
                        {
                            frm.Freeze(true);
                            // Both the list and its first entry must be non-empty. Otherwise only
                            // the mode changes.
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                            {
                                frm.DataSources.DataTables.Item("dtBinAlloc").SetValue(1, 0, (string)data[data.Keys[0]]["BinCode"]);
                                (frm.Items.Item("mtxBins").Specific as SAPbouiCOM.Matrix).LoadFromDataSourceEx(false);
                            }
                            // The form is set to OK mode even when no value was written.
                            frm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                        }
                        catch (Exception er)
                        {
                            // Errors inside this block are shown to the user and logged instead of
                            // propagating.
                            ExceptionHandler.RegisterErrorAndDisplay(er.Message, true, er);
                        }
                        finally
                        {
                            frm.Freeze(false);
                            // The selector form and holder are disposed whether or not the write
                            // succeeded, but only for forms of this type.
                            DataSelectorForm.Dispose();
                            DataSelectorHolder.Dispose();
                        }
                    }
                }
            }
            catch (Exception er)
            {
                throw;
            }
        }
        #endregion

        #region Validate
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Reacts only to edits in the "Alloc" column that really changed the value. The
                // 1-based row becomes a 0-based index for the controller.
                if (itemEvent.ColUID == "Alloc" && itemEvent.ItemChanged)
                {
                    PickReceiptBinController.UpdateBinAllocationQuantity(itemEvent.CurrentForm, itemEvent.Row - 1);
                }
            }
            catch (Exception er)
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Before-phase button handling: it shows the pressed triangle and moves, clears the
        /// allocations, or saves.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "up")
                {
                    (itemEvent.CurrentForm.Items.Item("up").Specific as SAPbouiCOM.PictureBox).Picture = "UP_TRIANGLE_PRESSED";
                    PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.UP);
                }

                if (itemEvent.ItemUID == "down")
                {
                    (itemEvent.CurrentForm.Items.Item("down").Specific as SAPbouiCOM.PictureBox).Picture = "DOWN_TRIANGLE_PRESSED";
                    PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.DOWN);
                }

                if (itemEvent.ItemUID == "btnClAlloc")
                {
                    BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                    // Sets Allocated to 0 on every bin entry of the current picked entry. The
                    // entries themselves are kept.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => b.Allocated = (double)0);
                    PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    // Update mode is needed so that a later press of item "1" passes the mode
                    // check below and saves.
                    itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;

                }

                // Item "1" saves through UpdatePickLReceipt only in update mode. In any other mode
                // the press is left to the form's own handling.
                if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                {
                    if (itemEvent.ItemUID == "1")
                    {
                        PickReceiptBinController.UpdatePickLReceipt(itemEvent.CurrentForm);

                    }
                }
            }
            catch (Exception er)
            {
                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Hands the closing form to ClearParentUDS.
                PickReceiptBinController.ClearParentUDS(itemEvent.CurrentForm);
            }
            catch (Exception er)
            {
                throw;
            }
        }

        #region ComboBox
        /// <summary>
        /// Applies the strategy picked from the btnAlloc combo to the current picked entry. The key
        /// strings must match the ones ResetButton adds.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                SAPbouiCOM.ButtonCombo btnCol = ((SAPbouiCOM.ButtonCombo)form.Items.Item("btnAlloc").Specific);
                string value = btnCol.Selected.Value.Trim();
                // The model is fetched before the try, so if GetUIAllocation throws, ResetButton
                // is not reached.
                BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                try
                {
                    if (value.Equals("Remain"))
                    {
                        // "Remain" needs the first bin entry to have a non-zero BinAbsEntry. It
                        // then adds the remaining quantity to that entry: with 2 allocated and 3
                        // remaining, it ends at 5.
                        if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].BinAbsEntry == 0)
                        {
                            throw new Exception("Item is not fully allocated to bin locations; bin locations are not available or quantity exceeds the maximum");
                        }
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated =
                         allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated +
                         allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;

                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    if (value.Equals("DefaultBin"))
                    {
                        // The warehouse code comes before the item code here, while the LastBin,
                        // CurrentBin and CurrentAndHistorical lookups take the item code first.
                        int binAbsEntry = ItemUtils.GetDefaultItemBinLocationForWarehouse
                            (
                            string.Empty,
                            allocation.DocumentRows[allocation.CurrentPosition].WhsCode,
                            allocation.DocumentRows[allocation.CurrentPosition].ItemCode
                            );
                        if (binAbsEntry == 0)
                        {
                            throw new Exception($"Item \"{allocation.DocumentRows[allocation.CurrentPosition].ItemCode}\" does not have a specified default bin");
                        }
                        // Removes every entry whose BinAbsEntry is zero or more, then puts the
                        // whole picked Quantity on the default bin.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);

                        BinUIAllocationBins binUIAllocationbins = new BinUIAllocationBins();
                        binUIAllocationbins.BinAbsEntry = binAbsEntry;
                        binUIAllocationbins.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(binUIAllocationbins);

                        // A new empty entry is appended after the real ones, as the other branches
                        // that rebuild the list also do.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    if (value.Equals("LastBin"))
                    {
                        // Same rebuild as DefaultBin, but the bin comes from the item's last bin
                        // in the warehouse. A result of 0 throws a translated message.
                        int binAbsEntry = ItemUtils.GetItemLastBinLocation
                            (
                            string.Empty,
                            allocation.DocumentRows[allocation.CurrentPosition].ItemCode,
                            allocation.DocumentRows[allocation.CurrentPosition].WhsCode
                            );
                        if (binAbsEntry == 0)
                        {
                            throw new Exception(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BinLications_Quantity_Not_Allocated"));
                        }
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);

                        BinUIAllocationBins binUIAllocationbins = new BinUIAllocationBins();
                        binUIAllocationbins.BinAbsEntry = binAbsEntry;
                        binUIAllocationbins.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(binUIAllocationbins);

                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }

                    if (value.Equals("CurrentBin"))
                    {
                        // Gets every bin that currently holds the item. An empty list throws
                        // before the model is changed.
                        List<int> binAbsEntries = ItemUtils.GetItemCurrentBinLocation
                            (
                            string.Empty,
                           allocation.DocumentRows[allocation.CurrentPosition].ItemCode,
                           allocation.DocumentRows[allocation.CurrentPosition].WhsCode
                            );
                        if (binAbsEntries.Count == 0)
                        {
                            throw new Exception("No item on any bin location");
                        }
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                        // Each bin gets an entry with 0 allocated, then the whole Quantity goes on
                        // the first one. For bins 12 and 15 with Quantity 8 the list becomes 12:8,
                        // 15:0, then the empty entry.
                        binAbsEntries.ForEach(binAbsEntry =>
                        {
                            BinUIAllocationBins binUIAllocationbins = new BinUIAllocationBins();
                            binUIAllocationbins.BinAbsEntry = binAbsEntry;
                            binUIAllocationbins.Allocated = 0;
                            allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(binUIAllocationbins);
                        });
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;

                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    if (value.Equals("CurrentAndHistorical"))
                    {
                        // Same as CurrentBin, except that the bin list also includes the item's
                        // historical bin locations.
                        List<int> binAbsEntries = ItemUtils.GetItemCurrentAndHistoricalBinLocation
                           (
                           string.Empty,
                          allocation.DocumentRows[allocation.CurrentPosition].ItemCode,
                          allocation.DocumentRows[allocation.CurrentPosition].WhsCode
                           );
                        if (binAbsEntries.Count == 0)
                        {
                            throw new Exception("No item on any bin location");
                        }
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                        binAbsEntries.ForEach(binAbsEntry =>
                        {
                            BinUIAllocationBins binUIAllocationbins = new BinUIAllocationBins();
                            binUIAllocationbins.BinAbsEntry = binAbsEntry;
                            binUIAllocationbins.Allocated = 0;
                            allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(binUIAllocationbins);
                        });
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;

                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

                        PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
                catch (Exception er)
                {
                    throw;
                }
                finally
                {
                    // Runs in finally, so the combo goes back to its caption and full list of
                    // options even when a strategy throws.
                    ResetButton(btnCol);
                }
            }
            catch (Exception er)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes the item at index 0 until ValidValues is empty, then adds the five strategy keys
        /// with translated descriptions.
        /// </summary>
        private void ResetButton(SAPbouiCOM.ButtonCombo btn)
        {
            while (btn.ValidValues.Count != 0)
            {
                btn.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }
            btn.Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_AutomaticAllocation");
            btn.ValidValues.Add("Remain", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_Remaining"));
            btn.ValidValues.Add("DefaultBin", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_DefaultBin"));
            btn.ValidValues.Add("LastBin", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_LastBin"));
            btn.ValidValues.Add("CurrentBin", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_CurrentBin"));
            btn.ValidValues.Add("CurrentAndHistorical", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_CurrentAndHistorical"));
            // With description-only expansion the dropdown shows the translated texts and not the
            // keys.
            btn.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
        }

        #endregion

        /// <summary>
        /// For a link on the "bin" column, opens menu "1611". If the active form then has type
        /// 1470000002, it searches that form for the clicked row's bin code.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ColUID == "bin")
                {
                    ConnectionHolder.Application.Menus.Item("1611").Activate();
                    SAPbouiCOM.Form oPopupForm = ConnectionHolder.Application.Forms.ActiveForm;
                    if (oPopupForm.Type == 1470000002)
                    {
                        try
                        {
                            oPopupForm.Freeze(true);
                            // Find mode must be set before the value is written, so that the click
                            // on item "1470000004" runs a search.
                            oPopupForm.Mode = SAPbouiCOM.BoFormMode.fm_FIND_MODE;

                            BinUIAllocation allocation = PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                            ((SAPbouiCOM.EditText)oPopupForm.Items.Item("1470000031").Specific).Value = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[itemEvent.Row - 1].BinCode;
                            (oPopupForm.Items.Item("1470000004")).Click();
                        }
                        finally
                        {
                            oPopupForm.Freeze(false);
                            // Stops the event from bubbling only when the popup form was found and
                            // handled. For any other active form the default link behaviour goes
                            // on.
                            SetBubbleEvent(false);
                        }
                    }
                }
            }
            catch (Exception er)
            {
                throw;
            }
        }

        /// <summary>
        /// Resizes only a visible form, using the formresizer that the constructor set up.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
            }
            catch (Exception er)
            {
                throw;
            }
        }
    }
}
