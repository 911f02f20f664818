/*
 * Handles the UI events of forms whose type is CT_BinAllocReceipt, a screen for spreading the
 * picked quantities of a pick receipt over bin locations. Most handlers either pass the form to
 * PickReceiptBinController or edit the allocation model that GetUIAllocation returns. Edits to
 * that model always run in the same order: fetch the model, change the BinAllocations of the
 * picked entry at DocumentRows[CurrentPosition].Picked[PickedCurrentPosition], call ReloadForm,
 * then set the form to update mode. Bins picked in a choose-from-list or a data selector are added
 * to the matrix, and closing the form clears the parent's user data sources. The resize layout is
 * read from an XML file in the constructor and then used on every resize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CylaLia.Core.BLL;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Document;
using CylaLia.ProcessForce.API.Models;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.BinAllocation
{
    /// <summary>
    /// Both attributes and HandleEvent use the same form type string, so renaming the form type
    /// means changing all three together.
    /// </summary>
    [EnableEvent("CT_BinAllocReceipt")]
    [ApplyFilter("CT_BinAllocReceipt")]
    internal class PickReceiptBinAllocationsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Loads the resize layout once for each handler instance, so a missing or unreadable
        /// layout file makes construction itself fail.
        /// </summary>
        public PickReceiptBinAllocationsEventHandler()
        {
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            try
            {

                // The path is relative to the process working directory, not to the assembly
                // location, so the XML must sit under the directory the add-on is started from.
                // The result is kept in formresizer, which OnFormResizeAfter reads.
                formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/PickReceiptSelectors/BinAllocations/PickReceiptBinAllocationsForm.xml"));
            }
            catch (Exception ex)
            {
                // The exception is rethrown unchanged, so the caller that creates the handler sees
                // the original failure.
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The handler accepts an event only when the form type matches exactly. Any other
                // form type returns false.
                return itemEvent.FormTypeEx == "CT_BinAllocReceipt";
            }
            catch (Exception ex)
            {

                throw;
            }
        }
        /// <summary>
        /// Pairs with OnItemPressedBefore. The before event shows the pressed image and moves in
        /// the chosen direction; this after event puts back the normal triangle image and calls
        /// Move again with Direction.NONE.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The two checks are independent, but an item UID can match only one of them, so
                // at most one branch runs for each press.
                if(itemEvent.ItemUID == "up")
            {
                    (itemEvent.CurrentForm.Items.Item("up").Specific as PictureBox).Picture = "UP_TRIANGLE";
                    Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.NONE);

            }
            if (itemEvent.ItemUID == "down")
            {
                (itemEvent.CurrentForm.Items.Item("down").Specific as PictureBox).Picture = "DOWN_TRIANGLE";
                    Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.NONE);
            }
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        /// <summary>
        /// Overridden with an empty body, so clicks on this form do nothing beyond what the base
        /// class does.
        /// </summary>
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
        /// <summary>
        /// Overridden with an empty body, so no check runs before the choose-from-list opens.
        /// </summary>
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
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var frm = itemEvent.CurrentForm;
                var cflEvent = (itemEvent.CFL_Event as IChooseFromListEvent);
                // Acts only when the CFL_Bins list returned at least one row and the form is not
                // in find mode. Any other choose-from-list on this form is ignored here.
                if (cflEvent != null && cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0 && frm.Mode != BoFormMode.fm_FIND_MODE && cflEvent.ChooseFromListUID == "CFL_Bins")
                {
                    List<int> binAbsEntries = new List<int>();
                    // Only the AbsEntry of the first selected row, row 0, is taken, so a multi-row
                    // selection adds just one bin.
                    binAbsEntries.Add(cflEvent.SelectedObjects.GetValue("AbsEntry", 0));
                    // Matrix rows are numbered from 1 while the controller expects an index from
                    // 0. For example, a choice made on row 3 is added at index 2.
                    Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinController.AddBins(frm, binAbsEntries, itemEvent.Row - 1);
                }

            }
            catch (Exception ex)
            {

                throw;
            }
        }
        /// <summary>
        /// Runs when a data selector returns rows to this form. It adds every returned bin in one
        /// call, unlike the choose-from-list path, which adds only one.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                // Selections meant for other master forms are ignored, as are null or empty value
                // sets.
                if (evargs.MasterFormTypeEx == "CT_BinAllocReceipt" && evargs.Values != null)
                {
                    if (evargs.Values.Count == 0)
                        return;
                    Form frm;
                    try
                    {
                        // If the form can no longer be found, for example because it was closed
                        // while the selector was open, the handler returns quietly instead of
                        // failing.
                        frm = ConnectionHolder.Application.Forms.Item(FormUID);
                    }
                    catch
                    {
                        return;
                    }
                    try
                    {
                        frm.Select();
                        // The form stays frozen while the matrix is rebuilt. The finally block
                        // unfreezes it even if AddBins throws, so the form is not left frozen.
                        frm.Freeze(true);


                        // Each selected row must hold an AbsEntry value that Convert.ToInt32
                        // accepts. A non-numeric value throws, and the exception is rethrown by
                        // the outer catch.
                        List<int> binAbsEntries = evargs.Values.Select(v => System.Convert.ToInt32(v.Value["AbsEntry"])).ToList();
                        Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinController.AddBins(frm, binAbsEntries, evargs.Row - 1);
                        // Add mode is kept, and any other mode is set to update so the user is
                        // asked to save the new bins.
                        if (frm.Mode != BoFormMode.fm_ADD_MODE)
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {

                        frm.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// A second data selector path, keyed on DataSelectorHolder. It runs only while the holder
        /// has a form UID, and it then looks the form up by the FormUid parameter.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                if (!String.IsNullOrEmpty(DataSelectorHolder.FormUid))
                {
                    // This lookup is not guarded. If the form is missing, the exception reaches
                    // the outer catch and is rethrown.
                    SAPbouiCOM.Form frm = ConnectionHolder.Application.Forms.Item(FormUid);
                    if (frm.TypeEx == "CT_BinAllocReceipt")
                    {
                        try
                        {
                            frm.Freeze(true);
                            // Only the first entry is used. SortedList orders its keys, so for
                            // keys {9, 5} the value under key 5 is read, and only if that
                            // dictionary has at least one field.
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                            {
                                // Writes BinCode into column index 1, row 0 of dtBinAlloc, then
                                // reloads the matrix from that table. The cast to string throws if
                                // BinCode holds another type.
                                frm.DataSources.DataTables.Item("dtBinAlloc").SetValue(1, 0, (string)data[data.Keys[0]]["BinCode"]);
                                (frm.Items.Item("mtxBins").Specific as SAPbouiCOM.Matrix).LoadFromDataSourceEx();
                                // Add mode stays as it is; any other mode is marked as changed.
                                if (frm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    frm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        catch (Exception exc)
                        {
                            // Errors are shown to the user and are not rethrown, so the finally
                            // block below still cleans up.
                            ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                        }
                        finally
                        {
                            // The selector form and its holder are disposed on success, on error
                            // and on empty data alike, but only when the form type matched.
                            frm.Freeze(false);
                            Forms.Custom.DataSelector.DataSelectorForm.Dispose();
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

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                // Only an actual edit in the Alloc column updates the quantity. Leaving the cell
                // without a change does nothing.
                if (itemEvent.ColUID == "Alloc" && itemEvent.ItemChanged)
            {
                    // The matrix row from 1 becomes an index from 0, as in the other matrix
                    // handlers.
                    Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinController.UpdateBinAllocationQuantity(itemEvent.CurrentForm, itemEvent.Row - 1);

                }
            }
            catch (Exception ex)
            {

            throw;
            }
        }
        /// <summary>
        /// Runs before the default press handling. It moves the list up or down, clears all
        /// allocations of the current picked entry, or saves through the controller.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "up")
            {
                    (itemEvent.CurrentForm.Items.Item("up").Specific as PictureBox).Picture = "UP_TRIANGLE_PRESSED";
                    Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinController.Move(itemEvent.CurrentForm,Direction.UP);

            }
            if (itemEvent.ItemUID == "down")
            {
                (itemEvent.CurrentForm.Items.Item("down").Specific as PictureBox).Picture = "DOWN_TRIANGLE_PRESSED";
                    Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinController.Move(itemEvent.CurrentForm, Direction.DOWN);
            }
                // Sets Allocated to zero on every bin entry of the current picked entry but keeps
                // the entries. It then reloads the form and marks it changed so the zeroed
                // quantities can be saved.
                if (itemEvent.ItemUID == "btnClAlloc")
                {

                    var allocation = Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.ForEach(b => { b.Allocated = 0; });

                    Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                // The check runs before the item's own press handling. The form is saved through
                // the controller only when it is already in update mode, so pressing item 1
                // without any change skips the save.
                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE && itemEvent.ItemUID == "1")
            {
                Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinController.UpdatePickLReceipt(itemEvent.CurrentForm);

            }
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        /// <summary>
        /// Clears the parent form's user data sources (UDF).
        /// </summary>
        /// <param name="FormUID">Unique ID for the SBO Form</param>
        /// <param name="itemEvent">The form close event</param>
        /// <seealso cref="CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinController.ClearParentUDS(SAPbouiCOM.Form)"/>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs after the form is closed and passes the closing form to the controller.
                Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinController.ClearParentUDS(itemEvent.CurrentForm);
            }
            catch (Exception ex)
            {

                throw;
            }
        }
        /// <summary>
        /// Applies the automatic allocation chosen in the btnAlloc button combo to the current
        /// picked entry. Every branch that finishes rewrites the model, reloads the form and sets
        /// update mode. The inner finally always calls ResetButton, so the combo is rebuilt even
        /// when a branch throws its message.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form frm = itemEvent.CurrentForm;
                var btn = (ButtonCombo)frm.Items.Item("btnAlloc").Specific;

                // The selected value is the key added by ResetButton, not the translated
                // description, so the comparisons below do not depend on the UI language.
                var sel = btn.Selected.Value.Trim();
                var allocation = Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);
                try
                {
                    if (sel.Equals("Remain"))
                    {
                        // Remain needs a real bin in the first entry. A BinAbsEntry of 0 there
                        // throws, and an empty list makes the index throw.
                        if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].BinAbsEntry == 0)
                        {
                            throw new Exception("Item is not fully allocated to bin locations; bin locations are not available or quantity exceeds the maximum");
                        }

                        // Adds the open remainder to the first bin. For example, Allocated 4 with
                        // RemainingQuantity 6 becomes 10.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated += allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity;

                        Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    if (sel.Equals("DefaultBin"))
                    {
                        // Looks up the item's default bin in the row's warehouse. A result of 0
                        // means no default bin exists and throws with the item code.
                        int defaultBinCode = CylaLia.Core.DI.Tools.ItemUtils.GetDefaultItemBinLocationForWarehouse(
                        string.Empty,
                        allocation.DocumentRows[allocation.CurrentPosition].WhsCode,
                        allocation.DocumentRows[allocation.CurrentPosition].ItemCode);
                        if(defaultBinCode==0)
                        {
                        throw new Exception(String.Format("Item \"{0}\" does not have a specified default bin", allocation.DocumentRows[allocation.CurrentPosition].ItemCode));
                        }


                        // Removes every entry whose BinAbsEntry is zero or greater, so only
                        // negative entries, if there are any, are kept before the new allocation
                        // is added.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b=>b.BinAbsEntry>=0);

                        var binAllocation = new CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model.BinUIAllocationBins();
                        binAllocation.BinAbsEntry = defaultBinCode;
                        // The whole picked Quantity goes to a single bin. For example, Quantity 12
                        // with bin 57 gives [57: 12] followed by one default-constructed entry.
                        binAllocation.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(binAllocation);
                        // Each replacing branch ends the list with one default-constructed entry.
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model.BinUIAllocationBins());

                        Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;

                    }
                    if (sel.Equals("LastBin"))
                    {
                        // Same replacement as DefaultBin, using the item's last bin location. Here
                        // a result of 0 throws a translated message.
                        var lastBinCode = CylaLia.Core.DI.Tools.ItemUtils.GetItemLastBinLocation(
                        string.Empty,
                        allocation.DocumentRows[allocation.CurrentPosition].ItemCode,
                        allocation.DocumentRows[allocation.CurrentPosition].WhsCode);

                        if (lastBinCode == 0)
                        {
                            throw new Exception(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BinLications_Quantity_Not_Allocated"));
                        }


                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);

                        var binAllocation = new CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model.BinUIAllocationBins();
                        binAllocation.BinAbsEntry = lastBinCode;
                        binAllocation.Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(binAllocation);
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model.BinUIAllocationBins());

                        Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;

                    }
                    if (sel.Equals("CurrentBin"))
                    {
                        // This lookup returns a list of bin entries, and an empty list throws.
                        var currentBinCode = CylaLia.Core.DI.Tools.ItemUtils.GetItemCurrentBinLocation(
                        string.Empty,
                        allocation.DocumentRows[allocation.CurrentPosition].ItemCode,
                        allocation.DocumentRows[allocation.CurrentPosition].WhsCode);

                        if (currentBinCode.Count == 0)
                        {
                            throw new Exception("No item on any bin location");
                        }


                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                        // Every bin is added with 0 allocated, and then the first one receives the
                        // full Quantity. For example, bins [3, 8, 11] with Quantity 5 give [3: 5,
                        // 8: 0, 11: 0] and the trailing default entry.
                        currentBinCode.ForEach(binAbsEntry =>
                        {
                            var binAllocation = new CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model.BinUIAllocationBins();
                            binAllocation.BinAbsEntry = binAbsEntry;
                            binAllocation.Allocated = 0;
                            allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(binAllocation);
                        });
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated= allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;

                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model.BinUIAllocationBins());
                        Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;

                    }
                    if (sel.Equals("CurrentAndHistorical"))
                    {
                        // Same flow as CurrentBin, using the bins that the current-and-historical
                        // lookup returns.
                        var currentAndHistoricalBinCode = CylaLia.Core.DI.Tools.ItemUtils.GetItemCurrentAndHistoricalBinLocation(
                        string.Empty,
                        allocation.DocumentRows[allocation.CurrentPosition].ItemCode,
                        allocation.DocumentRows[allocation.CurrentPosition].WhsCode);

                        if (currentAndHistoricalBinCode.Count == 0)
                        {
                            throw new Exception("No item on any bin location");
                        }


                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.RemoveAll(b => b.BinAbsEntry >= 0);
                        currentAndHistoricalBinCode.ForEach(binAbsEntry =>
                        {
                            var binAllocation = new CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model.BinUIAllocationBins();
                            binAllocation.BinAbsEntry = binAbsEntry;
                            binAllocation.Allocated = 0;
                            allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(binAllocation);
                        });
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[0].Allocated = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity;

                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model.BinUIAllocationBins());
                        Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinController.ReloadForm(itemEvent.CurrentForm, allocation);
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;

                    }
                }
                finally
                {
                    ResetButton(btn);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes entries at index 0 until none are left, then puts back the caption and the five
        /// keys. The keys must match the strings that OnComboSelectAfter compares against.
        /// </summary>
        private void ResetButton(SAPbouiCOM.ButtonCombo btn)
        {
            while (btn.ValidValues.Count != 0)
            {
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            btn.Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_AutomaticAllocation");
            btn.ValidValues.Add("Remain", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_Remaining"));
            btn.ValidValues.Add("DefaultBin", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_DefaultBin"));
            btn.ValidValues.Add("LastBin", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_LastBin"));
            btn.ValidValues.Add("CurrentBin", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_CurrentBin"));
            btn.ValidValues.Add("CurrentAndHistorical", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_CurrentAndHistorical"));
            // Shows only the translated descriptions in the dropdown, while the keys stay the
            // values that are compared.
            btn.ExpandType = BoExpandType.et_DescriptionOnly;
        }






        /// <summary>
        /// For the bin column, opens menu 1611, checks that the active form has type 1470000002,
        /// fills item 1470000031 with the row's BinCode and clicks item 1470000004.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                if (itemEvent.ColUID == "bin")
            {
                    ConnectionHolder.Application.Menus.Item("1611").Activate();

                    Form searchForm = ConnectionHolder.Application.Forms.ActiveForm;
                    // If a form of another type became active, the method returns here before the
                    // inner try, so SetBubbleEvent(false) is not called on this path.
                    if (searchForm.Type != 1470000002)
                        return;
                    try
                    {
                        searchForm.Freeze(true);
                        // The form is put in find mode before the value is written, so item
                        // 1470000004 runs a search with that value.
                        searchForm.Mode = BoFormMode.fm_FIND_MODE;
                        var allocation = CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.PickReceiptBinController.GetUIAllocation(itemEvent.CurrentForm);

                        ((EditText)searchForm.Items.Item("1470000031").Specific).Value = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[itemEvent.Row - 1].BinCode;
                        searchForm.Items.Item("1470000004").Click();
                    }
                    finally
                    {
                        searchForm.Freeze(false);
                        // Reached whether the search steps succeed or throw, once the form type
                        // check has passed.
                        SetBubbleEvent(false);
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
                var frm = itemEvent.CurrentForm;
                // The layout is applied only to a visible form, using the formresizer loaded in
                // the constructor. The local frm is passed by ref, so the resizer can replace that
                // local reference.
                if (frm.Visible)
                {
                    formresizer.Resize(ref frm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
