/*
 * Handles SAP Business One UI events for the POBinAlloc form, where the picked quantity of the
 * current document row is split across warehouse bins. Most handlers read the form's allocation
 * model through PickOrderBinController, change it, and hand it back for the controller to reload
 * the matrix; the form is then put in update mode. Pressing button 1 in update mode passes the
 * form to UpdatePickOrder. The automatic allocation combo applies one of eight rules to the bins
 * of the picked entry now shown, and its list is rebuilt after every choice. Bin selection goes
 * through the shared DataSelectorForm, whose result comes back through the OnDataSelectionAfter
 * overloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations.Model;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.API.Resources.PickAndPack;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using System.IO;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.BinAllocations
{
    /// <summary>
    /// The two attributes register the handler for the POBinAlloc form type; HandleEvent below
    /// repeats the same check on each event.
    /// </summary>
    [EnableEvent("POBinAlloc")]
    [ApplyFilter("POBinAlloc")]
    class PickOrderBinAllocationsEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Loads the resize layout once per handler instance, so every later resize reuses it.
        /// </summary>
        public PickOrderBinAllocationsEventHandler()
            : base()

        {
          InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {


            // The path is built from Environment.CurrentDirectory, so the XML is looked up
            // relative to the process's current working directory, not the assembly's location.
            this.formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/PickOrderSelector/BinAllocation/DORBEFEN_POBinAlloc.xml"));
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only when the event's form type is exactly POBinAlloc; events from any
            // other form are ignored.
            if (itemEvent.FormTypeEx == "POBinAlloc")
                return true;
            return false;
        }


        /// <summary>
        /// Restores the normal arrow picture after the press; the pressed picture and the call to
        /// Move are handled in OnItemPressedBefore.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "up")
            {
                (itemEvent.CurrentForm.Items.Item("up").Specific as PictureBox).Picture = "UP_TRIANGLE";
            }

            if (itemEvent.ItemUID == "down")
                (itemEvent.CurrentForm.Items.Item("down").Specific as PictureBox).Picture = "DOWN_TRIANGLE";

        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the bin choose-from-list is replaced; any other choose-from-list keeps its
            // default behaviour.
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_Bins")
            {
                // The selector's settings are held in static members, so they are set before
                // OpenForm, and the result later comes back to OnDataSelectionAfter for this form
                // uid.
                DataSelectorForm.FormUid = FormUID;
                var allocationType = PickOrderBinController.GetUIAllocation(itemEvent.CurrentForm);
                // The warehouse for the bin query comes from the first picked entry of the current
                // document row (Picked[0]), not from PickedCurrentPosition, and is passed as the
                // only format argument of the resource text.
                DataSelectorForm.DataTable = string.Format(PickAndPackResourceManager.GetResurce("BinSelector"), allocationType.DocumentRows[allocationType.CurrentPosition].Picked[0].WhsCode);
                DataSelectorForm.Title = "Bins";
                DataSelectorForm.GridCaptions = new string[] { "AbsEntry", "BinCode" };
                DataSelectorForm.OpenForm(itemEvent.CFL_Event.ChooseFromListUID, itemEvent, true);
                // Cancels the default choose-from-list window so that only the custom selector
                // opens.
                SetBubbleEvent(false);
            }

        }
  
        /// <summary>
        /// Handles the selector's result for one row of the bin matrix: the AbsEntry of the first
        /// selected entry becomes that row's bin.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs.MasterFormTypeEx == "POBinAlloc")
            {
                // A cancelled or empty selection leaves the form untouched.
                if (evargs.Values == null)
                    return;
                if (evargs.Values.Count == 0) return;
                Form currentForm;
                try
                {
                    // If the form was closed while the selector was open, Forms.Item throws and
                    // the result is dropped.
                    currentForm = ConnectionHolder.Application.Forms.Item(FormUID);
                }
                catch
                {
                    return;
                }
                try
                {
                    currentForm.Select();
                    // Freezing stops redraws during the update, and the finally block unfreezes
                    // the form even when UpdateBinCode throws.
                    currentForm.Freeze(true);
                    // Only the first selected entry is used; Convert.ToInt32 throws if AbsEntry is
                    // missing or not numeric.
                    var absEntry = Convert.ToInt32(evargs.Values.First().Value["AbsEntry"]);
                    // Matrix rows are 1-based and the model index is 0-based, so matrix row 3 maps
                    // to index 2.
                    PickOrderBinController.UpdateBinCode(currentForm, absEntry, evargs.Row - 1);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
               
            }
        }

        /// <summary>
        /// This second result path depends on DataSelectorHolder. It acts only when the holder has
        /// a form uid and the target form is POBinAlloc.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            if (string.IsNullOrEmpty(DataSelectorHolder.FormUid) == false)
            {
                SAPbouiCOM.Form currentForm = ConnectionHolder.Application.Forms.Item(FormUid);
                if (currentForm.TypeEx == "POBinAlloc")
                {
                    try
                    {
                        currentForm.Freeze(true);
                        // Guards against an empty result and against a first entry with no fields.
                        // The entry under the first key of the sorted list is taken as the chosen
                        // row.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            // Writes the chosen BinCode into column index 1, row 0 of dtBinAlloc,
                            // then reloads the matrix from that table.
                            currentForm.DataSources.DataTables.Item("dtBinAlloc").SetValue(1, 0, (string)data[data.Keys[0]]["BinCode"]);
                            (currentForm.Items.Item("mtxBins").Specific as Matrix).LoadFromDataSourceEx();
                        }
                        // The form is set to OK mode after the write.
                        currentForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                    catch (Exception ex)
                    {
                        // Errors are shown to the user rather than rethrown, so the finally block
                        // always runs and disposes both selector objects.
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        currentForm.Freeze(false);
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
             
            }

        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Recalculates only when the Alloc column was edited and its value actually changed;
            // the matrix row is converted to a 0-based index.
            if (itemEvent.ColUID == "Alloc" && itemEvent.ItemChanged == true)
                PickOrderBinController.UpdateBinAllocationQuantity(itemEvent.CurrentForm, itemEvent.Row - 1);
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Shows the pressed picture before moving; OnItemPressedAfter switches back to the
            // normal picture.
            if (itemEvent.ItemUID == "up")
            {
                (itemEvent.CurrentForm.Items.Item("up").Specific as PictureBox).Picture = "UP_TRIANGLE_PRESSED";
                PickOrderBinController.Move(itemEvent.CurrentForm, Direction.UP);
            }

            if (itemEvent.ItemUID == "down")
            {
                (itemEvent.CurrentForm.Items.Item("down").Specific as PictureBox).Picture = "DOWN_TRIANGLE_PRESSED";
                PickOrderBinController.Move(itemEvent.CurrentForm, Direction.DOWN);
            }

            // Clears every allocation of the picked entry now shown, reloads the form from the
            // changed model and marks the form as changed, so that pressing button 1 afterwards
            // saves it.
            if (itemEvent.ItemUID == "btnClAlloc")
            {


                var model = PickOrderBinController.GetUIAllocation(itemEvent.CurrentForm);
                model.DocumentRows[model.CurrentPosition].Picked[model.PickedCurrentPosition].BinAllocations.ForEach(b =>
                {
                    b.Allocated = 0;
                });
                PickOrderBinController.ReloadForm(itemEvent.CurrentForm, model);
                itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }

            // Runs before SAP processes button 1, and only in update mode; a press of button 1 in
            // OK mode does not call UpdatePickOrder.
            if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE && itemEvent.ItemUID == "1")
            {
                PickOrderBinController.UpdatePickOrder(itemEvent.CurrentForm);
            }

        }

        /// <summary>
        /// Applies the rule chosen in the btnAlloc combo to the bins of
        /// DocumentRows[CurrentPosition].Picked[PickedCurrentPosition]. The rule is picked by its
        /// value key, not by the translated text.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            global::SAPbouiCOM.ButtonCombo btn = form.Items.Item("btnAlloc").Specific;
            // The key is trimmed because it is compared with Equals, which is exact and
            // case-sensitive.
            string auto = btn.Selected.Value.Trim();
            BinUIAllocation allocationType = PickOrderBinController.GetUIAllocation(itemEvent.CurrentForm);
            try
            {

                // Remain keeps the existing allocations and adds to them in list order, skipping
                // bins with no Available stock. Example: with RemainingQuantity 10, a first bin
                // with Available 12 gets 10 more and the loop stops; a first bin with Available 4
                // gets 4 and the loop moves on.
                if (auto.Equals("Remain") && allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].RemainingQuantity > 0)
                {
                    foreach (var r in allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BinAllocations)
                    {
                        if (r.Available > 0)
                        {
                            if (r.Available < allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].RemainingQuantity)
                            {
                                r.Allocated += r.Available;
                                continue;
                            }
                            else
                            {
                                r.Allocated += allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].RemainingQuantity;
                                break;
                            }



                        }

                    }
                }

                // Only one of the two checks below applies, the single bin case taking
                // precedence.
                if (auto.Equals("SingleChoice"))
                {
                    if (allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BinAllocations.Count == 1)
                    {
                        // The bin's allocation is reset first, so choosing this rule again does
                        // not pile up quantities. Example: with Quantity 10 and Available 6,
                        // Allocated is set to 6. With Available 15, Allocated is set to 10.
                        allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BinAllocations.ForEach(b =>
                        {
                            b.Allocated = 0;
                        });
                        if (allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BinAllocations[0].Available < allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].Quantity)
                        {
                            allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BinAllocations[0].Allocated += allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BinAllocations[0].Available;
                        }
                        else
                            allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BinAllocations[0].Allocated = allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].Quantity;
                    }

                    // Runs only when there is more than one bin and the stock across all listed
                    // bins exactly matches the picked quantity. In that case every bin adds its
                    // whole Available.
                    else if (allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BinAllocations.Sum(b => b.InWarehouse) == allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].Quantity)
                    {
                        foreach (var r in allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BinAllocations)
                        {
                            r.Allocated += r.Available;
                        }
                    }

               

                }


                // The next four rules share one pattern. All allocations are reset to zero, then
                // the bins are walked in a given order. Each bin whose InWarehouse is below
                // RemainingQuantity gets all of its stock. The first bin that can cover
                // RemainingQuantity gets that amount, and the loop ends.
                if (auto.Equals("BinLocationCodeorder"))
                {
                    allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BinAllocations.ForEach(b =>
                    {
                        b.Allocated = 0;
                    });

                    foreach (var r in allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BinAllocations.OrderBy(b => b.BinCode))
                    {
                        if (r.InWarehouse < allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].RemainingQuantity)
                        {
                            r.Allocated = r.InWarehouse;

                            continue;
                        }
                        else
                        {
                            r.Allocated = allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].RemainingQuantity;

                            break;
                        }
                    }


                }


                if (auto.Equals("AlternativeSortCodeOrder"))
                {
                    allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BinAllocations.ForEach(b =>
                    {
                        b.Allocated = 0;
                    });
                    // Same walk as the rule above, ordered by AlternativeBinSortcode instead of
                    // BinCode.
                    foreach (var r in allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BinAllocations.OrderBy(b => b.AlternativeBinSortcode))
                    {
                        if (r.InWarehouse < allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].RemainingQuantity)
                        {
                            r.Allocated = r.InWarehouse;

                            continue;
                        }
                        else
                        {
                            r.Allocated = allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].RemainingQuantity;

                            break;
                        }
                    }


                }


                if (auto.Equals("DescendingQty"))
                {
                    allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BinAllocations.ForEach(b =>
                    {
                        b.Allocated = 0;
                    }); ;
                    // Largest stock first. Example: bins with InWarehouse 8, 5 and 3 and
                    // RemainingQuantity 6: the bin with 8 is not below 6, so it gets 6 and the
                    // loop stops.
                    foreach (var r in allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BinAllocations.OrderByDescending(b => b.InWarehouse))
                    {
                        if (r.InWarehouse < allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].RemainingQuantity)
                        {
                            r.Allocated = r.InWarehouse;

                            continue;
                        }
                        else
                        {
                            r.Allocated = allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].RemainingQuantity;

                            break;
                        }
                    }


                }


                if (auto.Equals("AscendingQty"))
                {
                    allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BinAllocations.ForEach(b =>
                    {
                        b.Allocated = 0;
                    });
                    // Smallest stock first. With the same bins, the bin with 3 is below 6, so it
                    // gets all 3 and the loop goes on to the bin with 5.
                    foreach (var r in allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BinAllocations.OrderBy(b => b.InWarehouse))
                    {
                        if (r.InWarehouse < allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].RemainingQuantity)
                        {
                            r.Allocated = r.InWarehouse;

                            continue;
                        }
                        else
                        {
                            r.Allocated = allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].RemainingQuantity;

                            break;
                        }
                    }


                }


                // FIFO walks the bin entries in the order ItemUtils returns them for the item,
                // batch or serial number, and warehouse. It allocates only to bins that also
                // appear in the current list.
                if (auto.Equals("FIFO"))
                {
                    allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BinAllocations.ForEach(b =>
                    {
                        b.Allocated = 0;
                    });
                    foreach (var binAbs in CylaLia.Core.DI.Tools.ItemUtils.GetItemFIFOBinsWitnOnHandQty(string.Empty, allocationType.DocumentRows[allocationType.CurrentPosition].ItemCode, allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BatchSerialorDocNum, allocationType.DocumentRows[allocationType.CurrentPosition].WhsCode))
                    {
                        // Bins returned by the query but missing from BinAllocations are skipped.
                        var q = allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BinAllocations.FirstOrDefault(b => b.BinAbsEntry == (binAbs));
                        if (q != null)
                        {
                            // Once RemainingQuantity is zero or less, later bins get no
                            // allocation, though the loop keeps running through them.
                            if (allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].RemainingQuantity > 0)
                            {
                                if (q.InWarehouse < allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].RemainingQuantity)
                                {
                                    q.Allocated = q.InWarehouse;

                                    continue;
                                }
                                else
                                {
                                    q.Allocated = allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].RemainingQuantity;

                                    break;
                                }
                            }
                        }
                    }
                }

                // Same as FIFO, with the bin order taken from the LIFO query.
                if (auto.Equals("LIFO"))
                {
                    allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BinAllocations.ForEach(b =>
                    {
                        b.Allocated = 0;
                    });
                    foreach (var binAbs in CylaLia.Core.DI.Tools.ItemUtils.GetItemLIFOBinsWitnOnHandQty(string.Empty, allocationType.DocumentRows[allocationType.CurrentPosition].ItemCode, allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BatchSerialorDocNum, allocationType.DocumentRows[allocationType.CurrentPosition].WhsCode))
                    {
                        var q = allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].BinAllocations.FirstOrDefault(b => b.BinAbsEntry == (binAbs));
                        if (q != null)
                        {
                            if (allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].RemainingQuantity > 0)
                            {
                                if (q.InWarehouse < allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].RemainingQuantity)
                                {
                                    q.Allocated = q.InWarehouse;

                                    continue;
                                }
                                else
                                {
                                    q.Allocated = allocationType.DocumentRows[allocationType.CurrentPosition].Picked[allocationType.PickedCurrentPosition].RemainingQuantity;

                                    break;
                                }
                            }
                        }
                    }

                }



                // The reload and the switch to update mode run only if no rule threw. The finally
                // block resets the combo in either case.
                PickOrderBinController.ReloadForm(form, allocationType);
                itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            finally
            {
                ResetButton(btn);
            }

        }

        /// <summary>
        /// Empties the combo by removing index 0 until no values remain, then adds the eight rule
        /// keys with translated descriptions. Each key must match a string tested in
        /// OnComboSelectAfter.
        /// </summary>
        private void ResetButton(ButtonCombo btn)
        {
            while (btn.ValidValues.Count > 0)
            {
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            btn.Caption = Translation.GetTranslatedMessage("Bin_AutomaticAllocation");
            btn.ValidValues.Add("Remain", Translation.GetTranslatedMessage("Bin_Remaining"));
            btn.ValidValues.Add("SingleChoice", Translation.GetTranslatedMessage("Bin_SingleChoice"));
            btn.ValidValues.Add("BinLocationCodeorder", Translation.GetTranslatedMessage("Bin_BinLocationCodeOrder"));
            btn.ValidValues.Add("AlternativeSortCodeOrder", Translation.GetTranslatedMessage("Bin_AlternativeSortCodeOrder"));
            btn.ValidValues.Add("DescendingQty", Translation.GetTranslatedMessage("Bin_DescendingQty"));
            btn.ValidValues.Add("AscendingQty", Translation.GetTranslatedMessage("Bin_AscendingQty"));
            btn.ValidValues.Add("FIFO", Translation.GetTranslatedMessage("Bin_FIFO"));
            btn.ValidValues.Add("LIFO", Translation.GetTranslatedMessage("Bin_LIFO"));
            // DescriptionOnly shows the translated text, while Selected.Value still returns the
            // key.
            btn.ExpandType = BoExpandType.et_DescriptionOnly;
        }

        /// <summary>
        /// Opens linked targets for two matrix columns and stops SAP's own link handling for them.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "InWhs")
            {
                
                // The bin is read from dtBinAlloc at the 0-based row; the item and pick number
                // come from the form's user data sources.
                dynamic _bin = itemEvent.CurrentForm.DataSources.DataTables.Item("dtBinAlloc").GetValue("Bin", itemEvent.Row - 1);
                string itemCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ItemNo").Value.Trim();
                string pickId = itemEvent.CurrentForm.DataSources.UserDataSources.Item("PrnNum").Value.Trim();
                CylaLia.ProcessForce.API.UI.FormOpener.OpenBinLocContentList(_bin, itemCode, pickId);
                SetBubbleEvent(false);
            }
            if (itemEvent.ColUID == "bin")
            {

                // Activates menu 1611 and then treats whichever form is now active as the one that
                // menu opened.
                ConnectionHolder.Application.Menus.Item("1611").Activate();
                SAPbouiCOM.Form transferForm = ConnectionHolder.Application.Forms.ActiveForm;
                // If the active form is not of type 1470000002, the method returns before
                // SetBubbleEvent(false), so SAP's default link action still runs.
                if (transferForm.Type != 1470000002)
                    return;
                try
                {
                    transferForm.Freeze(true);
                    // Switches to find mode, puts the row's BinCode into item 1470000031 and
                    // clicks item 1470000004. The bin is read from the model at index Row - 1, so
                    // the matrix rows must follow the order of BinAllocations.
                    transferForm.Mode = BoFormMode.fm_FIND_MODE;
                    var model = PickOrderBinController.GetUIAllocation(itemEvent.CurrentForm);


                    ((EditText)transferForm.Items.Item("1470000031").Specific).Value = model.DocumentRows[model.CurrentPosition].Picked[model.PickedCurrentPosition].BinAllocations[itemEvent.Row - 1].BinCode;
                    (transferForm.Items.Item("1470000004")).Click(BoCellClickType.ct_Regular);


                }
                finally
                {
                    transferForm.Freeze(false);
                    // Default link handling is cancelled even if the search steps throw.
                    SetBubbleEvent(false);
                }


            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // Hidden forms are skipped; the resize uses the layout loaded in the constructor.
            if (form.Visible)
            {
                formresizer.Resize(ref form);

            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs after the close has happened and passes the closed form to
            // PickOrderBinController.ClearParentUDS.
            PickOrderBinController.ClearParentUDS(itemEvent.CurrentForm);
        }

    }
}
