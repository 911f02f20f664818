/*
 * Moves the batch rows a user selected in an available-batches grid onto a pick order, as picked
 * items for one required item. The pick order comes from FormDataHolder under the form's UniqueID,
 * so the changes land in the object the form already shares. The method first makes the required
 * line that matches the chosen pick row current. The warehouse's bin setting and the item's issue
 * method then decide whether the bin-level grid and table or the batch-level ones are read. Each
 * selected row is checked against availability, reduced as the configuration says, and against
 * batch locks, and then merged into or appended to the picked items and bin allocations. The form
 * is frozen while this runs, and the result is passed on to CopyPickItemsToBatchCreatorForm.
 */
using System;
using System.Linq;

using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Enums;
using CylaLia.ProcessForce.UI.Win;
using CylaLia.ProcessForce.UI.Win.CRManager;
using CylaLia.ProcessForce.UI.Win.WizardManager;
using CylaLia.ProcessForce.UI.Win.Documents;
using CylaLia.ProcessForce.UI.Events.Base.Documents;
using CylaLia.Core.Options;
using CylaLia.Core.UI.Singleton;
using CylaLia.Core.UI;
using CylaLia.Core.Events;
using CylaLia.Core.Efficiency;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Integration.Matrix.DI.Documents;

using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.MenuManagment;
using System.Data;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;
using CylaLia.Core.Transactions;
using CylaLia.ProcessForce.API.Documents.BatchCreator;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    partial class PickOrderHelper
    {
        /// <summary>
        /// The form must hold a "pOrderUdo" resource, a "dtPickItms" data table, and the grids and
        /// tables used below; pickItemRowNum is a row index into "dtPickItms", not a line number.
        /// </summary>
        public static void SelectBatchForPick(SAPbouiCOM.Form frm,int pickItemRowNum){
            
            try
            {
                
                // Set once the user confirms the question about batches on earlier rows, so that
                // question is asked at most once per call.
                bool askToSelectBatch = false;
                
                var dt = frm.DataSources.DataTables.Item("dtPickItms");
                // The pick row only gives the required item's line number, which is then used to
                // find the matching line on the pick order.
                var LineNum = (int)(dt.GetValue("LineNum", pickItemRowNum));
                var pOrder = (IPickOrder)FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo");
                var itemsCount = pOrder.RequiredItems.Count;
                // Leaves the matching required line current, because every later read of
                // pOrder.RequiredItems (item code, warehouse, revision, line number) uses the
                // current line. If no line matches, the last line stays current.
                for(int i=0;i<itemsCount;i++){
                    pOrder.RequiredItems.SetCurrentLine(i);
                    if(pOrder.RequiredItems.U_LineNum == LineNum){
                        break;
                    }
                }
                
          
                // The bin path is used only when both hold: the source warehouse has bins enabled
                // and the item is issued primarily by bin locations. The same two-part test picks
                // the grid, the data table, the availability rules and the allocation code below.
                bool isBinEnabled = CylaLia.Core.DI.Tools.ItemUtils.CkeckBinEbabledWarehouse(string.Empty, pOrder.RequiredItems.U_SrcWhsCode);
                IssuePrimarilyByEnum issuePrimaryBy = CylaLia.Core.DI.Tools.ItemUtils.GetIssuePrimaryByForItem(string.Empty, pOrder.RequiredItems.U_ItemCode);

                
                Grid grd = null;
                if (issuePrimaryBy ==  IssuePrimarilyByEnum.ipbBinLocations && isBinEnabled)
                {
                    grd = frm.Items.Item("grdBtch").Specific as Grid;
                }
                else
                {
                    grd = frm.Items.Item("grdBatches").Specific as Grid;
                }
                
                
                // With nothing selected, only the "batch not selected" error is shown and the pick
                // order is left unchanged.
                if (grd.Rows.SelectedRows.Count > 0)
                {
                    // The data table must match the grid chosen above, because grid row indexes
                    // are mapped onto it.
                    SAPbouiCOM.DataTable dtAvItms = null;
                    
                    if (issuePrimaryBy == IssuePrimarilyByEnum.ipbBinLocations && isBinEnabled)
                    {
                        dtAvItms = frm.DataSources.DataTables.Item("dtBinBat");
                    }
                    else
                    {
                        dtAvItms = frm.DataSources.DataTables.Item("dtBatches");
                    }
                   
                    

                    // The form stays frozen while rows are added, and the finally block unfreezes
                    // it even after an exception or the early return from the confirmation
                    // question.
                    frm.Freeze(true);

                    try
                    {
                        // addAll and notToAll hold the "Yes to all" and "No to all" answers to the
                        // locked-batch prompt across all selected rows of this call.
                        bool addAll = false;
                        bool notToAll = false;
                        // The count and the row indexes are read from the grid's selection. Row
                        // values come from the data table behind the grid, so each grid row index
                        // is mapped to its data table row.
                        for (int ind = 0; ind < grd.Rows.SelectedRows.Count; ind++)
                        {
                            try
                            {
                                // GetDataTableRowIndex turns the grid's row position into the data
                                // table row, so the right values are read even when the grid shows
                                // rows in a different order.
                                var rownum = grd.GetDataTableRowIndex(grd.Rows.SelectedRows.Item(ind, BoOrderType.ot_RowOrder));
                                var selectedQty = (double)dtAvItms.GetValue("SelBtnQty", rownum);
                                // A selected quantity of zero or less skips the row and shows the
                                // "batch quantity zero" error; the remaining selections are still
                                // processed.
                                if (selectedQty > 0)
                                {

                                    var batch = (string)dtAvItms.GetValue("Batch", rownum);
                                    var snAbsEntry = (int)dtAvItms.GetValue("SysNum", rownum);
                                    var batchQty = (double)dtAvItms.GetValue("BatchQty", rownum);
                                    var onPor = (double)dtAvItms.GetValue("OnPor", rownum);

                                    // binAbsEntry stays 0 on the batch-only path, where it is
                                    // never read.
                                    var binAbsEntry = 0;
                                    var isAllowedQty = true;
                                    // The three configuration values are read from
                                    // "@DORBEFEN_CONFIG" again for each selected row. PorMethod
                                    // picks which reservations count (OnPor, AllocQty, or both),
                                    // BinPorMethod picks whether they shrink the available
                                    // quantity ("B") or only raise a warning ("W"), and
                                    // AskInBatchAlloc turns on the question about earlier rows.
                                    var PorMethod = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_AABPOMth");
                                    var BinPorMethod = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_OMSOAMth");
                                    var AskInBatchAlloc = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("","@DORBEFEN_CONFIG","U_AskInBatchAlloc");
                                    
                                    if (issuePrimaryBy == IssuePrimarilyByEnum.ipbBinLocations && isBinEnabled)
                                    {
                                        
                                        // On the bin path AllocQty is never read, so a PorMethod
                                        // of "A" takes nothing off. Example: BatchQty 10, OnPor 4,
                                        // PorMethod "O". With BinPorMethod "B" the limit becomes
                                        // 6, so selecting 7 is rejected. With "W" the limit stays
                                        // 10, so 7 passes with only the overtaken warning.
                                        if (BinPorMethod == "B")
                                        {
                                            if ((PorMethod == "O") || (PorMethod == "B"))
                                            {
                                                batchQty -= onPor;
                                            }
                                            // Clamping to zero keeps the comparison below sensible
                                            // when reservations exceed the batch quantity; any
                                            // positive selection then fails.
                                            if (batchQty < 0)
                                                batchQty = 0;
                                        }
                                        else if(BinPorMethod == "W")
                                        {
                                            if ((PorMethod == "O") || (PorMethod == "B"))
                                            {
                                                if (selectedQty > (batchQty - onPor))
                                                {
                                                    ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_BatchOvertakenWarning"), BoMessageTime.bmt_Medium,true);
                                                }
                                            }
                                        }
                                        // This test alone decides whether the row may be added;
                                        // the "W" branch above only warns.
                                        if (selectedQty > batchQty)
                                        {
                                            
                                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_NotEnoughBatchAvailable"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                                            isAllowedQty = false;
                                        }
                                        else
                                        {
                                            isAllowedQty = true;
                                        }
                                        // The bin entry comes from the same data table row and is
                                        // later written to the bin allocation line.
                                        binAbsEntry = (int)dtAvItms.GetValue("BinAbs", rownum);
                                    }
                                    else
                                    {
                                        var allocQty = (double)dtAvItms.GetValue("AllocQty", rownum);
                                        // Example: BatchQty 10, OnPor 3, AllocQty 2 and PorMethod
                                        // "B" give 10 - 3 - 2 = 5, so a selection of 6 is rejected
                                        // and 5 is accepted. With "O" only OnPor is taken off,
                                        // leaving 7.
                                        if (BinPorMethod == "B")
                                        {
                                            if ((PorMethod == "O") || (PorMethod == "B"))
                                            {
                                                batchQty -= onPor;
                                            }
                                            if ((PorMethod == "A") || (PorMethod == "B"))
                                            {
                                                batchQty -= allocQty;
                                            }
                                            if (batchQty < 0)
                                                batchQty = 0;
                                        }
                                        else if (BinPorMethod == "W")
                                        {
                                            // Each PorMethod is compared against its own reduced
                                            // quantity. The warning does not change batchQty, so
                                            // the check below still uses the full batch quantity.
                                            if (((PorMethod == "O") && (selectedQty > (batchQty - onPor))) || 
                                                ((PorMethod == "A") && (selectedQty > (batchQty - allocQty))) ||
                                                ((PorMethod == "B") && (selectedQty > (batchQty - onPor - allocQty))))
                                            {
                                                ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_BatchOvertakenWarning"), BoMessageTime.bmt_Medium, true);
                                            }
                                        }
                                        if (selectedQty > batchQty)
                                        {
                                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_NotEnoughBatchAvailable"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                                            isAllowedQty = false;
                                        }
                                        else
                                        {
                                            isAllowedQty = true;
                                        }
                                        
                                    }
                                    if (isAllowedQty)
                                    {
                                        if (!addAll)
                                        {
                                            // After "Yes to all", the lock check is skipped for
                                            // the rest of the selected rows.
                                            if (BatchTools.BatchIsLockedOrNotAccesible(string.Empty, pOrder.RequiredItems.U_ItemCode, batch))
                                            {
                                                // After "No to all", any later locked batch is
                                                // dropped without asking again.
                                                if (notToAll)
                                                {
                                                    isAllowedQty = false;
                                                }
                                                else
                                                {
                                                    // MessageBox returns the 1-based number of the
                                                    // pressed button. 1 ("Yes") keeps only this row
                                                    // allowed, 2 sets addAll for the remaining rows, and
                                                    // 3 rejects this row and sets notToAll.
                                                    var dec = ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("BatchNumberLockedOrNotAccesible", batch), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("YesToAll"), Translation.GetTranslatedMessage("NoToAll"));
                                                    if (dec == 2)
                                                    {
                                                        addAll = true;
                                                        isAllowedQty = true;
                                                    }
                                                    if (dec == 3)
                                                    {
                                                        isAllowedQty = false;
                                                        notToAll = true;
                                                    }
                                                }

                                            }
                                        }
                                        

                                        if (isAllowedQty)
                                        {
                                            // The question about earlier rows is asked only when
                                            // the setting is "Y", auto-allocation was not clicked,
                                            // and the question has not yet been confirmed in this
                                            // call.
                                            if ((AskInBatchAlloc.Equals("Y", StringComparison.InvariantCultureIgnoreCase)) && (!AutoAllocateClicked) && (!askToSelectBatch))
                                            {
                                                var onOtherOrders = 0.0;
                                                // Only data table rows with a lower index than the
                                                // current row are summed. Each one's free quantity
                                                // is reduced by the same configuration rules and by
                                                // its own selected quantity, and only positive
                                                // remainders are added. Example on the bin path with
                                                // BinPorMethod "B" and PorMethod "O": BatchQty 8,
                                                // OnPor 2 and SelBtnQty 1 leave 5, so the user is
                                                // asked.
                                                for (int r = 0; r < rownum; r++)
                                                {
                                                    var batchSelQtyOnOther = (double)dtAvItms.GetValue("SelBtnQty", r);
                                                    var batchQtyOnOther = (double)dtAvItms.GetValue("BatchQty", r);
                                                    var batchOnPorOnOther = (double)dtAvItms.GetValue("OnPor", r);
                                                    if (issuePrimaryBy == IssuePrimarilyByEnum.ipbBinLocations && isBinEnabled)
                                                    {
                                                        if ((BinPorMethod == "B") && ((PorMethod == "O") || (PorMethod == "B")))
                                                        {
                                                            batchQtyOnOther -= batchOnPorOnOther;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        var batchAlocQtyOnOther = (double)dtAvItms.GetValue("AllocQty", r);
                                                        // With BinPorMethod "W" nothing is taken off here,
                                                        // so warn-only reservations still count as free
                                                        // quantity.
                                                        if (BinPorMethod == "B")
                                                        {
                                                            if ((PorMethod == "O") || (PorMethod == "B"))
                                                            {
                                                                batchQtyOnOther -= batchOnPorOnOther;
                                                            }
                                                            if ((PorMethod == "A") || (PorMethod == "B"))
                                                            {
                                                                batchQtyOnOther -= batchAlocQtyOnOther;
                                                            }

                                                        }
                                                    }
                                                    batchQtyOnOther -= batchSelQtyOnOther;
                                                    if (batchQtyOnOther > 0)
                                                        onOtherOrders += batchQtyOnOther;
                                                }
                                                if (onOtherOrders > 0)
                                                {
                                                    // Button 2 ("No") is the default. Any answer other
                                                    // than "Yes" returns from the whole method: rows
                                                    // already added stay on the pick order,
                                                    // CopyPickItemsToBatchCreatorForm is not called, and
                                                    // the finally block still runs.
                                                    var dec = ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_AskSelectBatchOnDifOrd"), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), string.Empty);
                                                    if (dec != 1)
                                                    {
                                                        return;
                                                    }
                                                    askToSelectBatch = true;
                                                }
                                            }
                                            
                                            
                                            // An existing unissued picked line for the same
                                            // required line and batch (matched ignoring case) is
                                            // reused, so selecting the same batch again does not
                                            // create a second line.
                                            var pickedItem = pOrder.PickedItems.FirstOrDefault(pi => pi.U_Issued == "N" && pi.U_ReqItmLn == pOrder.RequiredItems.U_LineNum && pi.U_BnDistNumber.Equals(batch, StringComparison.InvariantCultureIgnoreCase));
                                            if (pickedItem != null)
                                            {
                                                
                                                if (issuePrimaryBy == IssuePrimarilyByEnum.ipbBinLocations && isBinEnabled)
                                                {
                                                    // On the bin path the quantity is added to the
                                                    // existing line, and a new bin allocation for this
                                                    // bin is linked to it through U_SnAndBnLine.
                                                    pickedItem.U_Quantity += selectedQty;
                                                    // Moves to the last bin allocation line. If that
                                                    // line already holds a bin entry, a blank line is
                                                    // added first so filled data is not overwritten. The
                                                    // Add after filling leaves a new trailing line for
                                                    // the next use.
                                                    pOrder.BinAllocations.SetCurrentLine(pOrder.BinAllocations.Count - 1);
                                                    if (pOrder.BinAllocations.U_BinAbsEntry > 0)
                                                    {
                                                        pOrder.BinAllocations.Add();
                                                    }
                                                    pOrder.BinAllocations.U_BinAbsEntry = binAbsEntry;
                                                    pOrder.BinAllocations.U_Quantity = selectedQty;
                                                    pOrder.BinAllocations.U_SnAndBnLine = pickedItem.U_LineNum;
                                                    pOrder.BinAllocations.Add();
                                                }
                                                else
                                                {
                                                    // Off the bin path the existing line takes this
                                                    // row's quantity, and bins are auto-allocated only
                                                    // when the warehouse has bins enabled.
                                                    pickedItem.U_Quantity = selectedQty;
                                                    if (isBinEnabled)
                                                    {
                                                        ((CylaLia.ProcessForce.API.Documents.PickOrder.PickOrderPickedItems)pickedItem).AutoAllocateBins();
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Same approach as for bin allocations: reuse the
                                                // trailing picked line if it is empty, otherwise add
                                                // one, then fill it.
                                                pOrder.PickedItems.SetCurrentLine(pOrder.PickedItems.Count - 1);
                                                if ((pOrder.PickedItems as PickOrderPickedItems).IsRowFilled())
                                                {
                                                    pOrder.PickedItems.Add();
                                                }

                                                pOrder.PickedItems.U_BnDistNumber = batch;
                                                pOrder.PickedItems.U_Issued = "N";
                                                pOrder.PickedItems.U_ItemCode = pOrder.RequiredItems.U_ItemCode;
                                                pOrder.PickedItems.U_Revision = pOrder.RequiredItems.U_Revision;
                                                pOrder.PickedItems.U_Quantity = selectedQty;
                                                pOrder.PickedItems.U_ReqItmLn = pOrder.RequiredItems.U_LineNum;
                                                
                                                if (issuePrimaryBy == IssuePrimarilyByEnum.ipbBinLocations && isBinEnabled)
                                                {
                                                    pOrder.BinAllocations.SetCurrentLine(pOrder.BinAllocations.Count - 1);
                                                    if (pOrder.BinAllocations.U_BinAbsEntry > 0)
                                                    {
                                                        pOrder.BinAllocations.Add();
                                                    }
                                                    pOrder.BinAllocations.U_BinAbsEntry = binAbsEntry;
                                                    pOrder.BinAllocations.U_Quantity = selectedQty;
                                                    // U_SnAndBnLine is read from the picked line that is
                                                    // still current before the Add below, so the
                                                    // allocation points at the line just filled.
                                                    pOrder.BinAllocations.U_SnAndBnLine = pOrder.PickedItems.U_LineNum;
                                                    pOrder.BinAllocations.Add();
                                                }
                                                else
                                                {
                                                    (pOrder.PickedItems as PickOrderPickedItems).AutoAllocateBins();
                                                }
                                                // The Add after filling leaves a fresh trailing
                                                // line, which the IsRowFilled check above relies on
                                                // for the next batch.
                                                pOrder.PickedItems.Add();
                                            }
                                            // Update mode marks the form as changed once any row
                                            // has been added to the pick order.
                                            frm.Mode = BoFormMode.fm_UPDATE_MODE;

                                        }
                                    }
                                }
                                else
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_BatchQtyZero"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                                }
                            }
                            catch (AutoAllocateBinsException)
                            {
                                
                            }
                        }
                        // Runs once, after all selected rows are processed, so the pick order is
                        // passed on only after it has been fully updated.
                        CopyPickItemsToBatchCreatorForm(frm, pOrder, pickItemRowNum,false);
                    }
                    catch (Exception e)
                    {
                        // Any other exception in the loop ends the processing and is shown as a
                        // status bar message instead of being thrown.
                        ConnectionHolder.Application.SetStatusBarMessage(e.Message, BoMessageTime.bmt_Medium, true);
                    }
                    finally
                    {
                        frm.Freeze(false);
                        // availableBatchesActiveCell, when set, has its row clicked again in the
                        // "SelBtnQty" column of the grid used here. It is then cleared so the
                        // click happens only once.
                        if (availableBatchesActiveCell != null)
                        {
                            for (int i = 0; i < grd.Columns.Count; i++)
                            {
                                if (grd.Columns.Item(i).UniqueID == "SelBtnQty")
                                {
                                    grd.Columns.Item(i).Click(availableBatchesActiveCell.rowIndex);
                                    break;
                                }
                            }
                            availableBatchesActiveCell = null;
                        }
                    }
                }
                else
                {
                    // Shown when the grid for the current issue method has no selected rows.
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_BatchNotSelected"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
       
      
  
    }
}
