/*
 * Fills the batch selection panes of a pick order form for one required-item line. It reads the
 * selected row's warehouse, line number and item, takes the pick order object held for the form,
 * and builds a batch query. When the warehouse uses bins and the item issues primarily by bin
 * location, it fills the bin-batch table; otherwise it fills the plain batch table. In both
 * branches, unissued picked lines are grouped by batch to rebuild the selected-batches table, and
 * available quantities are reduced by stock already picked but not issued. The form stays frozen
 * during the work and is unfrozen in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Queries;
using SAPbobsCOM;
using SAPbouiCOM;

using CylaLia.ProcessForce.API.Documents.PickOrder;
using PostSharp.Patterns.Diagnostics;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Queries.PickAndPack;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class PickOrderHelper
    {
        /// <summary>
        /// selectedRow indexes dtPickItms. Passing formFreeze as false lets a caller that has
        /// already frozen the form skip both the freeze and the matching unfreeze here.
        /// </summary>
        [LogAspect(DebugOnly = false)]
        public static void LoadBatchesForSelectedLine(Form frm, int selectedRow, bool formFreeze = true)
        {
            // The try/finally pairs the unfreeze with the freeze, so the form is released even if
            // a lookup or query throws.
            try
            {
                if (formFreeze) { frm.Freeze(true); }
                    
                #region reference
                DataTable dtPickItms = frm.DataSources.DataTables.Item("dtPickItms");
                DataTable dtBatches = frm.DataSources.DataTables.Item("dtBatches");
                DataTable dtBinBat = frm.DataSources.DataTables.Item("dtBinBat");
                DataTable dtSelBtn = frm.DataSources.DataTables.Item("dtSelBtn");
                DataTable dtSelBtnT = frm.DataSources.DataTables.Item("dtSelBtnT");
                DataTable dtTmp = frm.DataSources.DataTables.Item("dtTmp");
                DataTable dtTmpBin = frm.DataSources.DataTables.Item("dtTmpBin");
                // These three values from the selected dtPickItms row drive every later lookup,
                // query and key built below.
                string whsCode = dtPickItms.GetValue("WhsCode", selectedRow);
                int lineNum = dtPickItms.GetValue("LineNum", selectedRow);
                string itemCode = dtPickItms.GetValue("ItemCode", selectedRow);

                Grid grdSelBtn = frm.Items.Item("grdSelBtn").Specific as Grid;
                bool isWhsBinsEnabled = ItemUtils.CkeckBinEbabledWarehouse(string.Empty, whsCode);
                var issuePrimarilyByForItem = ItemUtils.GetIssuePrimaryByForItem(string.Empty, itemCode);
                API.Documents.PickOrder.PickOrder pOrder = (API.Documents.PickOrder.PickOrder)FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo");
                // The revision of the required item whose U_LineNum matches the selected row is
                // passed into the batch query.
                var reqitmRevision = pOrder.RequiredItems.FirstOrDefault(p => p.U_LineNum == lineNum).U_Revision;
                // The query text is later passed through string.Format with the extra column list
                // from sb as argument {0}.
                string query = PickAndPackBaseQuerties.GetQueryBatchForItemCode(string.Empty, itemCode, whsCode, issuePrimarilyByForItem, pOrder.DocEntry, reqitmRevision, isWhsBinsEnabled);
                var exists = UDFTools.GetUDFFromSystemTable(string.Empty, "OBTN", new List<string>() { "ExpiryTime" });
                StringBuilder sb = new StringBuilder();
                // The column list starts with a constant 0 column aliased LineNum. Each UDF
                // returned for OBTN then adds a column U_<name> aliased to <name>.
                sb.AppendFormat(",0 \"LineNum\"", "");
                if (exists.Count > 0)
                    foreach (var item in exists)
                        sb.AppendFormat(", T0.\"U_{0}\" as \"{0}\"", item.GetName());

                // Moves the RequiredItems cursor to the selected line and calls SetBinAllocations
                // on each line visited, up to and including that one. The cursor stays on the
                // matching line, and the picked-item filter below reads RequiredItems.U_LineNum
                // from it.
                for (int i = 0; i < pOrder.RequiredItems.Count; i++)
                {
                    pOrder.RequiredItems.SetCurrentLine(i);
                    (pOrder.RequiredItems as PickOrderRequiredItems).SetBinAllocations();
                    if (pOrder.RequiredItems.U_LineNum == lineNum) break;
                }

                #endregion

                // Cleared before either branch, so the selection grid stays empty when no picked
                // batch is found.
                dtSelBtn.Rows.Clear();
                // Holds the unissued picked quantity per key. The bin branch keys by bin entry and
                // batch; the other branch keys by lower-cased item code and batch.
                Dictionary<string, double> dicPickedItms = new Dictionary<string, double>();

                // The LINQ query is lazy, so it is evaluated again each time it is enumerated,
                // including inside the grouping loop of the batch branch.
                var pickedList = pOrder.PickedItems.Where(pi => pi.U_ReqItmLn == pOrder.RequiredItems.U_LineNum && pi.U_Issued != "Y");

                if (isWhsBinsEnabled && issuePrimarilyByForItem == IssuePrimarilyByEnum.ipbBinLocations)
                {

                    // Bin mode uses pane level 2; the batch-only branch uses level 1.
                    SetBatchSelectorPaneLevel(frm, 2);
                    // Query rows go to dtTmpBin, then are copied into dtBinBat as data only, so
                    // dtBinBat keeps its own column layout.
                    dtTmpBin.ExecuteQuery(string.Format(query, sb.ToString()));
                    var rawXMLtmpBin = dtTmpBin.SerializeAsXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_All);
                    dtBinBat.LoadSerializedXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly, rawXMLtmpBin);

                    // Every row's SelBtnQty is reset to 0 so no earlier selection carries over.
                    double fillerForTmpBinBatches = 0.0;
                    for (int i = 0; i < dtBinBat.Rows.Count; i++)
                        dtBinBat.SetValue("SelBtnQty", i, fillerForTmpBinBatches);

                    // Maps a batch number to a list of (bin abs entry as text, allocated quantity,
                    // picked line number).
                    Dictionary<string, List<Tuple<string, double, int>>> dicSelectedBins = new Dictionary<string, List<Tuple<string, double, int>>>();

                    foreach (var pickedLine in pickedList)
                    {
                        // Picked lines without an item code or batch number are ignored.
                        if (!string.IsNullOrEmpty(pickedLine.U_ItemCode) && !string.IsNullOrEmpty(pickedLine.U_BnDistNumber))
                        {
                            var binAllLineFromPickedLine = pOrder.BinAllocations.Where(b => b.U_SnAndBnLine == pickedLine.U_LineNum);
                            // Unissued picked lines sharing a batch number add their bins to one
                            // entry, because the batch number is the key.
                            var binTuples = binAllLineFromPickedLine.Select(q => new Tuple<string, double, int>((q.U_BinAbsEntry).ToString(), q.U_Quantity, pickedLine.U_LineNum));
                            if (dicSelectedBins.ContainsKey(pickedLine.U_BnDistNumber))
                                dicSelectedBins[pickedLine.U_BnDistNumber].AddRange(binTuples);
                            else
                                dicSelectedBins.Add(pickedLine.U_BnDistNumber, new List<Tuple<string, double, int>>(binTuples));
                        }
                    }
                    var batchesCodes = FillBinCodesAtOnce(dicSelectedBins);

                    var selBtnBins = dicSelectedBins.Keys.ToList();
                    // The batch details are queried only when at least one batch was collected;
                    // otherwise dtSelBtn stays as cleared above.
                    if (selBtnBins.Count > 0)
                    {
                        dtSelBtnT.ExecuteQuery(CylaLia.ProcessForce.API.Queries.Query.PickAndPackQueries.GetInformationsForSelectedBatches(itemCode, selBtnBins));
                        // The batch details from the query are extended with the collected bins,
                        // quantities and bin codes, then loaded into dtSelBtn as data.
                        var exRaw = AddBinLocationAndQuantityAndBatchQuantity(dtSelBtnT.SerializeAsXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_All), dicSelectedBins, batchesCodes);
                        dtSelBtn.LoadSerializedXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly, exRaw);
                    }

                    // In bin mode the grid shows the bin code and hides the bin allocation column.
                    grdSelBtn.Columns.Item("BinAlloc").Visible = false;
                    grdSelBtn.Columns.Item("BinCode").Visible = true;
                    grdSelBtn.Columns.Item("BinCode").Width = 134;
                    UITools.AddYellowArrowToGrid(grdSelBtn, "BinCode", "4");
                    // Walks every picked line of this item, not just those of this required line,
                    // because a batch in a bin is shared. The key joins bin entry and batch; for
                    // example bin 12 with batch "B1" gives "12|B1".
                    for (int i = 0; i < pOrder.PickedItems.Count; i++)
                    {
                        pOrder.PickedItems.SetCurrentLine(i);
                        // The item code is compared case-insensitively; issued lines are skipped.
                        if (pOrder.PickedItems.U_Issued == "N" && string.Equals(pOrder.PickedItems.U_ItemCode, itemCode, StringComparison.OrdinalIgnoreCase))
                        {
                            foreach (var bla in pOrder.BinAllocations.Where(b => b.U_SnAndBnLine == pOrder.PickedItems.U_LineNum))
                            {
                                int binAbs = bla.U_BinAbsEntry;
                                string key = binAbs.ToString() + '|' + pOrder.PickedItems.U_BnDistNumber;
                                // Allocations add up per key: 3 and 2 units of batch B1 in bin 12
                                // give "12|B1" = 5.
                                if (!dicPickedItms.ContainsKey(key))
                                    dicPickedItms.Add(key, 0);
                                dicPickedItms[key] += bla.U_Quantity;
                            }
                        }
                    }

                    // Each dtBinBat row whose bin and batch match a key has that picked quantity
                    // taken off. For example, BatchQty 10 with "12|B1" = 5 becomes 5. Rows without
                    // a match are left unchanged, and the match here is case-sensitive.
                    int entityCount = dtBinBat.Rows.Count;
                    for (int i = 0; i < entityCount; i++)
                    {
                        string batch = dtBinBat.GetValue("Batch", i);
                        int binAbs = dtBinBat.GetValue("BinAbs", i);
                        string mergedKey = binAbs.ToString() + '|' + batch;
                        if (dicPickedItms.ContainsKey(mergedKey))
                        {
                            double batQty = dtBinBat.GetValue("BatchQty", i);
                            batQty -= dicPickedItms[mergedKey];
                            dtBinBat.SetValue("BatchQty", i, batQty);
                        }
                    }
                    // Grid styling runs after the quantities have been reduced, so it sees the
                    // remaining amounts.
                    VisualBehaviourOnAvailbleBinBatches(frm.Items.Item("grdBtch").Specific as Grid, dtBinBat);
                }
                else
                {
                    // Batch-only path, used when the warehouse has no bins or the item is not
                    // issued by bin location.
                    SetBatchSelectorPaneLevel(frm, 1);
                    dtTmp.ExecuteQuery(string.Format(query, sb.ToString()));

                    var rawXML = dtTmp.SerializeAsXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_All);
                    var rawXMD1 = dtBatches.SerializeAsXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_MetaData);
                    var rawXMD2 = dtTmp.SerializeAsXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_MetaData);
                    // Same copy pattern as the bin branch: the rows from dtTmp are loaded into
                    // dtBatches as data only.
                    dtBatches.LoadSerializedXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly, rawXML);

                    double fillerForTmpBatches = 0.0;
                    for (int i = 0; i < dtBatches.Rows.Count; i++)
                        dtBatches.SetValue("SelBtnQty", i, fillerForTmpBatches);

                    // Maps a batch number to a tuple (picked quantity on this required line,
                    // bin-allocated quantity, first picked line number).
                    Dictionary<string, Tuple<double, double, int>> dicSelectedBides = new Dictionary<string, Tuple<double, double, int>>();

                    foreach (var pickedLine in pickedList)
                    {
                        // One entry per batch number. Each tuple holds three values: the picked
                        // quantity for the batch on this required line, the bin-allocated quantity
                        // of its picked lines, and the first picked line number.
                        if (!string.IsNullOrEmpty(pickedLine.U_ItemCode) && !string.IsNullOrEmpty(pickedLine.U_BnDistNumber) && dicSelectedBides.ContainsKey(pickedLine.U_BnDistNumber))
                        {
                            // For a repeated batch only the bin quantity grows. For example, two
                            // picked lines of batch B1 with 4 and 6 units give Item1 = 10 when the
                            // batch is first seen. Item2 then adds each line's bin allocations,
                            // and Item3 keeps the first line number.
                            var prev = dicSelectedBides[pickedLine.U_BnDistNumber];
                            dicSelectedBides[pickedLine.U_BnDistNumber] = new Tuple<double, double, int>(prev.Item1,
                                    prev.Item2 + pOrder.BinAllocations.Where(x => x.U_SnAndBnLine == pickedLine.U_LineNum).Select(z => z.U_Quantity).Sum(),
                                    prev.Item3);
                        }
                        else if (!string.IsNullOrEmpty(pickedLine.U_ItemCode) && !string.IsNullOrEmpty(pickedLine.U_BnDistNumber))
                            dicSelectedBides.Add(pickedLine.U_BnDistNumber, new Tuple<double, double, int>(pickedList.Where(x =>
                                    x.U_ReqItmLn == pickedLine.U_ReqItmLn
                                    && x.U_BnDistNumber == pickedLine.U_BnDistNumber
                                    ).Select(z => z.U_Quantity).Sum(),
                                    pOrder.BinAllocations.Where(x => x.U_SnAndBnLine == pickedLine.U_LineNum).Select(z => z.U_Quantity).Sum(),
                                    pickedLine.U_LineNum));

                    }

                    var batches = dicSelectedBides.Keys.ToList();
                    if (batches.Count > 0)
                    {
                        dtSelBtnT.ExecuteQuery(CylaLia.ProcessForce.API.Queries.Query.PickAndPackQueries.GetInformationsForSelectedBatches(itemCode, batches));//As there is only one row per batch SysNumber and the same BatchQty provide XML with Batches without duplicities
                        // The selected-batch details are extended with the tuple values per batch
                        // before being loaded into dtSelBtn.
                        var exRaw = AddBinAllocAndQuantityForBatch(dtSelBtnT.SerializeAsXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_All), dicSelectedBides);
                        dtSelBtn.LoadSerializedXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly, exRaw);
                    }

                    // The bin allocation column is shown only for a bin-enabled warehouse, and the
                    // bin code column is hidden.
                    grdSelBtn.Columns.Item("BinAlloc").Visible = isWhsBinsEnabled;
                    grdSelBtn.Columns.Item("BinCode").Visible = false;
                    UITools.AddYellowArrowToGrid(grdSelBtn, "BinAlloc", "4");
                    for (int i = 0; i < pOrder.PickedItems.Count; i++)
                    {
                        pOrder.PickedItems.SetCurrentLine(i);
                        // Here every unissued picked line is counted, whatever its item. The key
                        // is lower-cased, so "ITM1|B1" and "itm1|b1" add to the same entry.
                        if (pOrder.PickedItems.U_Issued == "N")
                        {
                            string key = pOrder.PickedItems.U_ItemCode + '|' + pOrder.PickedItems.U_BnDistNumber;
                            key = key.ToLower();
                            if (!dicPickedItms.ContainsKey(key))
                                dicPickedItms.Add(key, 0);

                            // Quantities from several picked lines of the same item and batch add
                            // up under one key.
                            dicPickedItms[key] += pOrder.PickedItems.U_Quantity;

                        }
                    }

                    int entityCount = dtBatches.Rows.Count;
                    for (int i = 0; i < entityCount; i++)
                    {
                        string batch = dtBatches.GetValue("Batch", i);
                        // The key is lower-cased the same way, so the lookup ignores case. For
                        // example, BatchQty 10 with 4 picked gives 6.
                        string mergedKey = itemCode + '|' + batch;
                        mergedKey = mergedKey.ToLower();
                        if (dicPickedItms.ContainsKey(mergedKey))
                        {
                            double batQty = dtBatches.GetValue("BatchQty", i);
                            batQty -= dicPickedItms[mergedKey];
                            dtBatches.SetValue("BatchQty", i, batQty);
                            
                        }
                    }
                    // Grid styling for the batch-only grid runs on the reduced quantities.
                    VisualBehaviourOnAvailbleBatches(frm.Items.Item("grdBatches").Specific as Grid, dtBatches);
                }

                // After either branch, the batch grid's row header width is set to 22.
                Grid grdBatches = frm.Items.Item("grdBatches").Specific as Grid;
                grdBatches.RowHeaders.Width = 22;
                Grid grdBtch = frm.Items.Item("grdBtch").Specific as Grid;
            
            }
            finally { if (formFreeze) { frm.Freeze(false); } }
        }
    }
}
