/*
 * Builds a bin allocation model from a pick order, shows it in a bin allocation form, lets the
 * user edit it and writes the result back into the pick order. GetBinAllocationFromPick turns the
 * pick order's required lines, unissued picked lines and existing bin allocation lines into a
 * BinUIAllocation, reading on-hand bin quantities through GetBinOnHand. The Fill methods store
 * that model, the pick order and the parent form's UID in three static dictionaries keyed by the
 * bin form's UniqueID, then call ReloadForm, which copies the current picked row into the form's
 * data sources and matrix. UpdateBinAllocationQuantity, UpdateBinCode and Move change the cached
 * model and reload it. UpdatePickOrder writes the model back and refreshes the parent form, so a
 * Fill call must come first for any form UID used later.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.Converters;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations.Controllers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations.Model;
using CylaLia.ProcessForce.UI.Tools.Converters.Core;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations
{
    // Inside the namespace, so that they are found before the add-on's own Translations and Resources namespaces.
    using Translations = CylaLia.Core.Translations;
    using Resources = CylaLia.ProcessForce.API.Resources;

    /// <summary>
    /// All state is static and shared by every open bin allocation form, separated only by form
    /// UniqueID; the code here never removes entries, so a UID keeps its entries until the next
    /// Fill call for the same UID overwrites them.
    /// </summary>
    class PickOrderBinController
    {
        /// <summary>
        /// Model per bin form UID. Every edit method reads it through GetUIAllocation or a direct
        /// lookup.
        /// </summary>
        private static Dictionary<string, BinUIAllocation> _cache = new Dictionary<string, BinUIAllocation>();
        /// <summary>
        /// Pick order per bin form UID. UpdatePickOrder writes back only when an entry exists here.
        /// </summary>
        private static Dictionary<string, IPickOrder> _pickCache = new Dictionary<string, IPickOrder>();
        /// <summary>
        /// Parent form UID per bin form UID. UpdatePickOrder and ClearParentUDS read it with the
        /// indexer, which throws KeyNotFoundException for a UID that was never filled.
        /// </summary>
        private static Dictionary<string, string> _parentFormsUids = new Dictionary<string, string>();

        /// <summary>
        /// position is an index into the pick's RequiredItems. CurrentPosition, however, indexes
        /// the model's DocumentRows, which keeps only lines with an item code in a bin-enabled
        /// warehouse. The line number bridges the two. Example: required lines at positions 0, 1
        /// and 2, where position 1 has no item code; position 2 maps to DocumentRows index 1.
        /// </summary>
        internal static void FilBinAllocationForm(Form binAllocationForm, IPickOrder pick, BinManageType manageType, string parentFormUid, int position = 0)
        {
            // Moves the RequiredItems cursor so that the U_LineNum read next belongs to that line.
            pick.RequiredItems.SetCurrentLine(position);
            int linenum = pick.RequiredItems.U_LineNum;
            var allocation = GetBinAllocationFromPick(pick, manageType);
            var reqItem = allocation.DocumentRows.FirstOrDefault(p => p.LineNum == linenum);
            // When no model row has this line number, reqItem is null and IndexOf returns -1.
            int index = allocation.DocumentRows.IndexOf(reqItem);

            allocation.CurrentPosition = index;
            // All three caches are set before ReloadForm, so later event handlers on this form can
            // find the model, the pick and the parent.
            _cache[binAllocationForm.UniqueID] = allocation;
            _pickCache[binAllocationForm.UniqueID] = pick;
            _parentFormsUids[binAllocationForm.UniqueID] = parentFormUid;
            ReloadForm(binAllocationForm, allocation);
        }
        /// <summary>
        /// requiredRowIdx is compared with LineNum, so it is a required line number, not a list
        /// index. pickedLineIdx starts as a row index into the parent form's dtSelBtn table.
        /// </summary>
        internal static void FillBinAllocationForm(Form binAllocationForm, IPickOrder pick, BinManageType manageType, string parentFormUid, int requiredRowIdx, int pickedLineIdx = -1)
        {
            var allocation = GetBinAllocationFromPick(pick, manageType);
            _cache[binAllocationForm.UniqueID] = allocation;
            _pickCache[binAllocationForm.UniqueID] = pick;
            _parentFormsUids[binAllocationForm.UniqueID] = parentFormUid;
            // Linear search for the matching line number. If nothing matches, CurrentPosition
            // keeps whatever value the new model started with.
            for (int i = 0; i < allocation.DocumentRows.Count; i++)
            {
                if (allocation.DocumentRows[i].LineNum == requiredRowIdx)
                {
                    allocation.CurrentPosition = i;
                    break;
                }

            }

            // Only batch mode relabels the document number caption and maps the selected batch to
            // a picked row.
            if (manageType == BinManageType.Batches)
            {
                ((StaticText)binAllocationForm.Items.Item("lblDocNo").Specific).Caption = Translations.Translation.GetTranslatedMessage("DORBEFEN_BinLications_BatchNoLabel");
                if (pickedLineIdx > -1)
                {
                    // Reads the batch number from the "Batch" column of the parent's
                    // selected-batch table, at the row that pickedLineIdx names.
                    string batchName = (ConnectionHolder.Application.Forms.Item(parentFormUid).DataSources.DataTables.Item("dtSelBtn").GetValue("Batch", pickedLineIdx));
                    // Converts the table row index into an index within the current required row's
                    // Picked list by matching the batch number. Example: dtSelBtn row 3 holds
                    // batch "B2" and Picked[0] has BatchSerialorDocNum "B2", so pickedLineIdx
                    // becomes 0. If the name is empty, the table index is kept; if no picked row
                    // matches, IndexOf gives -1.
                    if (!string.IsNullOrEmpty(batchName))
                        pickedLineIdx = allocation.DocumentRows[allocation.CurrentPosition].Picked.IndexOf(allocation.DocumentRows[allocation.CurrentPosition].Picked.Where(x => x.BatchSerialorDocNum == batchName).FirstOrDefault());
                    // Stored on the required row, not on the top-level allocation.
                    allocation.DocumentRows[allocation.CurrentPosition].CurrentPosition = pickedLineIdx;
                }
            }
            ReloadForm(binAllocationForm, allocation);
        }
        /// <summary>
        /// Takes a model the caller already built and positioned. Nothing is rebuilt or searched;
        /// only the three caches are set.
        /// </summary>
        internal static void FillBinAllocationForm(Form frm, BinUIAllocation binAllocation, IPickOrder pick, BinManageType manageType, string parentFormUid)
        {
            _cache[frm.UniqueID] = binAllocation;
            _pickCache[frm.UniqueID] = pick;
            _parentFormsUids[frm.UniqueID] = parentFormUid;
            ReloadForm(frm, binAllocation);
        }
        /// <summary>
        /// Every value shown comes from the single picked row
        /// DocumentRows[CurrentPosition].Picked[PickedCurrentPosition]. The method fills the header
        /// fields, rebuilds dtBinAlloc and the mtxBins matrix, and sets the column totals for
        /// in-warehouse, available, allocated and both committed quantities.
        /// </summary>
        public static void ReloadForm(Form binAllocationForm, BinUIAllocation allocation)
        {
            try
            {
                // Freezing batches the many data source writes into one redraw. The finally block
                // always unfreezes, even when an indexer or query throws.
                binAllocationForm.Freeze(true);
                // Document-level committed figures for the header. They are taken from the query
                // row that has no bin code and stay 0 if there is none.
                double committedOtherPO = 0;
                double committedThisPO = 0;

                // Keyed by bin code. Item1 accumulates OnPick and feeds the ComOthPO column; Item2
                // accumulates CommitQty and feeds the Commit column.
                var commitedQtys = new Dictionary<string, Tuple<double, double>>();
                // The SQL text comes from the "AdditionalBatchDetailsInventory" resource. Its
                // itemCode and batchNo parameters are bound before GetPreparedSQL builds the final
                // command.
                var query = new QueryManager
                {
                    CommandText = Resources.System.QueryResourceManager.GetResurce("AdditionalBatchDetailsInventory")
                };
                query.AddParameter("itemCode", allocation.DocumentRows[allocation.CurrentPosition].ItemCode);
                // In None mode BatchSerialorDocNum holds the pick order's DocNum, as set in
                // GetBinAllocationFromPick, so that value is passed as batchNo.
                query.AddParameter("batchNo", allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BatchSerialorDocNum);
                var commiteQuery = query.GetPreparedSQL();
                // A failing query only shows a short warning on the status bar. The reload then
                // continues with zero committed quantities and an empty per-bin dictionary.
                try
                {
                    DataTable tempInvData = binAllocationForm.DataSources.DataTables.Item("tempInvData");
                    tempInvData.ExecuteQuery(commiteQuery);
                    for (int i = 0; i < tempInvData.Rows.Count; i++)
                    {
                        string binCode = tempInvData.GetValue("BinCode", i);
                        double onPick = tempInvData.GetValue("OnPick", i);
                        double commited = tempInvData.GetValue("CommitQty", i);
                        // A row with an empty bin code carries the totals; if there are several,
                        // the last one wins. Rows with a bin code are summed per bin. Example: two
                        // rows for bin "A" with OnPick 2 and 3 and CommitQty 1 and 4 give (5, 5).
                        if (string.IsNullOrEmpty(binCode))
                        {
                            committedOtherPO = onPick;
                            committedThisPO = commited;
                        }
                        else if (commitedQtys.ContainsKey(binCode))
                            commitedQtys[binCode] = new Tuple<double, double>(commitedQtys[binCode].Item1 + onPick, commitedQtys[binCode].Item2 + commited);
                        else
                            commitedQtys.Add(binCode, new Tuple<double, double>(onPick, commited));
                    }
                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                }

                // Header fields: PrnNum shows the batch number, or the document number in None
                // mode.
                binAllocationForm.DataSources.UserDataSources.Item("PrnNum").ValueEx = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BatchSerialorDocNum;
                // Row counter values come from the model's own display methods.
                binAllocationForm.DataSources.UserDataSources.Item("CurrRow").ValueEx = allocation.GetDisplayCurrentRow().ToString();
                binAllocationForm.DataSources.UserDataSources.Item("TotRows").ValueEx = allocation.GetTotalRows().ToString();
                binAllocationForm.DataSources.UserDataSources.Item("WhsCode").ValueEx = allocation.DocumentRows[allocation.CurrentPosition].WhsCode;
                binAllocationForm.DataSources.UserDataSources.Item("ItemNo").ValueEx = allocation.DocumentRows[allocation.CurrentPosition].ItemCode;
                // Rounding to 9 decimals drops the tails that summed doubles carry, such as
                // 0.30000000000000004, before the value is formatted for the form.
                binAllocationForm.DataSources.UserDataSources.Item("Qty").ValueEx = DoubleConverter.Converter.Convert(Math.Round(allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity, 9));
                binAllocationForm.DataSources.UserDataSources.Item("TotAlloc").ValueEx = DoubleConverter.Converter.Convert(Math.Round(allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].TotalAllocated, 9));
                binAllocationForm.DataSources.UserDataSources.Item("Remain").ValueEx = DoubleConverter.Converter.Convert(Math.Round(allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity, 9));
                binAllocationForm.DataSources.UserDataSources.Item("Commited").ValueEx = committedThisPO.ToValueEx();
                binAllocationForm.DataSources.UserDataSources.Item("ComOthPO").ValueEx = committedOtherPO.ToValueEx();

                // The table is cleared and rebuilt on every reload, so it lists only the current
                // picked row's bins. Its row i always matches BinAllocations[i], which
                // UpdateBinAllocationQuantity relies on.
                binAllocationForm.DataSources.DataTables.Item("dtBinAlloc").Rows.Clear();
                for (int i = 0; i < allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Count; i++)
                {
                    string binCode = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[i].BinCode;
                    binAllocationForm.DataSources.DataTables.Item("dtBinAlloc").Rows.Add();
                    // RowNo is 1-based for display, while the data table row index i is 0-based.
                    binAllocationForm.DataSources.DataTables.Item("dtBinAlloc").SetValue("RowNo", i, i + 1);
                    binAllocationForm.DataSources.DataTables.Item("dtBinAlloc").SetValue("BinEntry", i, allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[i].BinAbsEntry);
                    binAllocationForm.DataSources.DataTables.Item("dtBinAlloc").SetValue("Bin", i, binCode);
                    binAllocationForm.DataSources.DataTables.Item("dtBinAlloc").SetValue("Alloc", i, allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[i].Allocated);
                    binAllocationForm.DataSources.DataTables.Item("dtBinAlloc").SetValue("WhsQty", i, allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[i].InWarehouse);
                    binAllocationForm.DataSources.DataTables.Item("dtBinAlloc").SetValue("Available", i, allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[i].Available);
                    // Bins with no row in the committed query show 0 in both committed columns.
                    binAllocationForm.DataSources.DataTables.Item("dtBinAlloc").SetValue("Commit", i, commitedQtys?.ContainsKey(binCode) == true ? commitedQtys[binCode].Item2 : 0.0);
                    binAllocationForm.DataSources.DataTables.Item("dtBinAlloc").SetValue("ComOthPO", i, commitedQtys?.ContainsKey(binCode) == true ? commitedQtys[binCode].Item1 : 0.0);
                }
                ((Matrix)binAllocationForm.Items.Item("mtxBins").Specific).LoadFromDataSourceEx();

                ((Matrix)binAllocationForm.Items.Item("mtxBins").Specific).Columns.Item("InWhs").ColumnSetting.SumValue = DoubleConverter.Converter.ConvertToUI(allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Sum(b => b.InWarehouse));
                ((Matrix)binAllocationForm.Items.Item("mtxBins").Specific).Columns.Item("Available").ColumnSetting.SumValue = DoubleConverter.Converter.ConvertToUI(allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Sum(b => b.Available));
                ((Matrix)binAllocationForm.Items.Item("mtxBins").Specific).Columns.Item("Alloc").ColumnSetting.SumValue = DoubleConverter.Converter.ConvertToUI(allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Sum(b => b.Allocated));

                ((Matrix)binAllocationForm.Items.Item("mtxBins").Specific).Columns.Item("Commit").ColumnSetting.SumValue = DoubleConverter.Converter.ConvertToUI(commitedQtys.Values.Sum(x => x.Item2));
                ((Matrix)binAllocationForm.Items.Item("mtxBins").Specific).Columns.Item("ComOthPO").ColumnSetting.SumValue = DoubleConverter.Converter.ConvertToUI(commitedQtys.Values.Sum(x => x.Item1));
            }
            finally
            {
                // Runs on every path, so the form is never left frozen.
                binAllocationForm.Freeze(false);
            }
        }

        /// <summary>
        /// Builds one DocumentRows entry per qualifying required line. Under it, one Picked row is
        /// added for each unissued picked line of that required line, or a single placeholder row
        /// when there is none. Each Picked row carries its list of bins with on-hand and
        /// already-allocated quantities.
        /// </summary>
        public static BinUIAllocation GetBinAllocationFromPick(IPickOrder pick, BinManageType manageType)
        {
            var result = new BinUIAllocation(manageType);
            result.DocNum = pick.DocNum.ToString();
            // One less than the RequiredItems count. Example: 4 required lines give 3.
            result.TotalDocumentRows = pick.RequiredItems.Count - 1;
            foreach (IPickOrderRequiredItems ri in pick.RequiredItems)
            {

                // Required lines without an item code, or whose source warehouse fails the
                // bin-enabled check, are skipped. As a result, DocumentRows positions can differ
                // from RequiredItems positions.
                if (!string.IsNullOrEmpty(ri.U_ItemCode) && ItemUtils.CkeckBinEbabledWarehouse("", ri.U_SrcWhsCode))
                {
                    var requiredItem = new BinUIAllocationReqItem();
                    requiredItem.LineNum = ri.U_LineNum;
                    requiredItem.WhsCode = ri.U_SrcWhsCode;
                    requiredItem.ItemCode = ri.U_ItemCode;
                    // Casts to the concrete class to reach GetItemManageType; any other
                    // IPickOrderRequiredItems implementation throws InvalidCastException here. The
                    // returned letter is compared with "B" and "S" below and handed to
                    // GetBinOnHand.
                    string itemManageType =
                                                        ((CylaLia.ProcessForce.API.Documents.PickOrder.PickOrderRequiredItems)
                                                         ri).GetItemManageType();
                    // Only picked lines not yet issued (U_Issued "N") that belong to this required
                    // line, linked through U_ReqItmLn, are taken. This is a deferred query, so
                    // Count() and foreach each enumerate it.
                    var items = pick.PickedItems.Where(pi => pi.U_Issued == "N" && pi.U_ReqItmLn == ri.U_LineNum);
                    var bns = new List<BinUIAllocationBins>();
                    if (items.Count() > 0)
                    {
                        foreach (var item in items)
                        {
                            var row = new BinUIAllocationRow();
                            // batch
                            if (itemManageType == "B" && manageType == BinManageType.Batches)
                            {
                                row.BatchSerialorDocNum = item.U_BnDistNumber;
                                row.ItemNo = item.U_ItemCode;
                                row.Quantity = item.U_Quantity;
                                row.LineNum = item.U_LineNum;
                                row.WhsCode = ri.U_SrcWhsCode;
                                bns = GetBinOnHand(ri.U_ItemCode, ri.U_SrcWhsCode, itemManageType, item.U_BnDistNumber, item.DocEntry);
                            }
                            else if (itemManageType == "S" && manageType == BinManageType.Serials)
                            {
                                row.BatchSerialorDocNum = item.U_SnDistNumber;
                                row.ItemNo = item.U_ItemCode;
                                row.Quantity = item.U_Quantity;
                                row.LineNum = item.U_LineNum;
                                row.WhsCode = ri.U_SrcWhsCode;
                            }
                            else if (manageType == BinManageType.None)
                            {
                                row.BatchSerialorDocNum = pick.DocNum.ToString();
                                row.ItemNo = item.U_ItemCode;
                                row.Quantity = item.U_Quantity;
                                row.LineNum = item.U_LineNum;
                                row.WhsCode = ri.U_SrcWhsCode;
                                bns = GetBinOnHand(ri.U_ItemCode, ri.U_SrcWhsCode, itemManageType, "", item.DocEntry);
                            }

                            // Existing pick order allocations are matched to this picked row by
                            // U_SnAndBnLine against its U_LineNum. Each quantity is added to the
                            // matching on-hand bin; allocations for bins missing from the on-hand
                            // list are dropped. Example: on-hand bins 10 and 12, allocations 10:2,
                            // 10:1 and 15:4 give bin 10 Allocated 3, and bin 15 is ignored.
                            var binAllocations = pick.BinAllocations.Where(ba => ba.U_SnAndBnLine == item.U_LineNum);
                            if (binAllocations.Count() != 0)
                            {
                                // update bins avaliable, allocated.


                                foreach (var b in binAllocations)
                                {
                                    var bin = bns.FirstOrDefault(bn => bn.BinAbsEntry == b.U_BinAbsEntry);
                                    if (bin != null)
                                    {
                                        bin.Allocated += b.U_Quantity;
                                    }
                                }

                            }


                            row.BinAllocations.AddRange(bns);
                            requiredItem.Picked.Add(row);

                        }
                    }
                    else
                    {
                        // Placeholder row for a required line with no unissued picked lines. It
                        // uses LineNum -1, the required line's U_PickedQty as its quantity, and
                        // bins from the required line's DocEntry. UpdatePickOrder later matches
                        // allocation lines to it through that -1.
                        var row = new BinUIAllocationRow();
                        row.BatchSerialorDocNum = pick.DocNum.ToString();
                        row.ItemNo = ri.U_ItemCode;
                        row.Quantity = ri.U_PickedQty;
                        row.LineNum = -1;
                        row.WhsCode = ri.U_SrcWhsCode;
                        bns = GetBinOnHand(ri.U_ItemCode, ri.U_SrcWhsCode, itemManageType, "", ri.DocEntry);
                        row.BinAllocations.AddRange(bns);
                        requiredItem.Picked.Add(row);
                    }

                    result.DocumentRows.Add(requiredItem);
                }
            }

            return result;
        }

        /// <summary>
        /// Reads bins for an item in a warehouse. Field 0 of each record is the bin AbsEntry and
        /// field 1 the in-warehouse quantity, so the query's column order matters. Allocated starts
        /// at 0 and is raised afterwards by GetBinAllocationFromPick.
        /// </summary>
        private static List<BinUIAllocationBins> GetBinOnHand(string itemCode, string whsCode, string manageType, string batchID, int PODocEntry)
        {
            var bns = new List<BinUIAllocationBins>();
            CTRecordset recordSet = null;
            try
            {
                // "N" uses the non-managed query and "B" the batch query filtered by batchID. Both
                // also receive the document entry.
                if (manageType == "N")
                {
                    recordSet = PickAndPackQueries.BinQtyForitemNotManagedItem("", itemCode, whsCode, PODocEntry);
                }
                else if (manageType == "B")
                {
                    recordSet = PickAndPackQueries.BinQtyForItemManagedByBatches("", batchID, itemCode, whsCode, PODocEntry);
                }
                else if (manageType == "S")
                {
                    // Serial-managed items return an empty list at once. The finally block still
                    // runs, and recordSet is null there.
                    return new List<BinUIAllocationBins>();
                }

                while (!recordSet.EoF)
                {
                    var bn = new BinUIAllocationBins
                    {
                        Allocated = 0,
                        BinAbsEntry = recordSet.Fields.Item(0).Value,
                        InWarehouse = recordSet.Fields.Item(1).Value
                    };
                    bns.Add(bn);
                    recordSet.MoveNext();
                }
            }
            catch (Exception e)
            {
                // Rethrows with the same message and keeps the original exception as
                // InnerException.
                throw new Exception(e.Message, e);
            }
            finally
            {
                // CleanMemory runs after success, after an exception and after the early serial
                // return; ?. covers the case where no recordset was created.
                recordSet?.CleanMemory();
            }


            return bns;
        }
        /// <summary>
        /// Any method that needs the model goes through here. A form that was never filled gets a
        /// translated error instead of a KeyNotFoundException.
        /// </summary>
        public static BinUIAllocation GetUIAllocation(Form binAllocationForm)
        {
            if (_cache.ContainsKey(binAllocationForm.UniqueID))
                return _cache[binAllocationForm.UniqueID];

            throw new Exception(string.Format(Translations.Translation.GetTranslatedMessage("DORBEFEN_InvalidBinAlloc")));
        }

        /// <summary>
        /// Single-value lookup of BinCode in the OBIN table by AbsEntry.
        /// </summary>
        public static string GetBinCode(int absEntry)
        {
            return QueryManager.ExecuteSimpleQuery<string>("", "OBIN", "BinCode", "AbsEntry", absEntry);
        }

        /// <summary>
        /// position is a row of dtBinAlloc and the same index in the current picked row's
        /// BinAllocations, because ReloadForm builds the table in list order.
        /// </summary>
        public static void UpdateBinAllocationQuantity(Form binAllocationForm, int position)
        {

            if (!_cache.ContainsKey(binAllocationForm.UniqueID))
                throw new Exception(string.Format(Translations.Translation.GetTranslatedMessage("DORBEFEN_InvalidBinAlloc")));

            ((Matrix)binAllocationForm.Items.Item("mtxBins").Specific).FlushToDataSource();

            var currentAllocation = _cache[binAllocationForm.UniqueID];

            DataTable alloc = binAllocationForm.DataSources.DataTables.Item("dtBinAlloc");
            List<BinUIAllocationBins> bins = new List<BinUIAllocationBins>();
            // All table rows are rebuilt into temporary bins only for validation; nothing in the
            // model changes until both checks pass.
            for (int i = 0; i < alloc.Rows.Count; i++)
            {
                double Allocated = alloc.GetValue("Alloc", i);
                int binAbsEntry = alloc.GetValue("BinEntry", i);
                string binCode = alloc.GetValue("Bin", i);
                double InWarehourh = alloc.GetValue("WhsQty", i);
                var binn = new BinUIAllocationBins();
                binn.BinAbsEntry = binAbsEntry;
                binn.Allocated = Allocated;
                binn.InWarehouse = InWarehourh;
                bins.Add(binn);
            }

            // No bin may get more than its in-warehouse quantity.
            if (bins.Any(bn => bn.Allocated > bn.InWarehouse))
                throw new Exception(string.Format(Translations.Translation.GetTranslatedMessage("DORBEFEN_AllocQnCanWhs")));
            // The total is compared in decimal so that float error cannot reject an exact fit.
            // Example: doubles 0.1 and 0.2 sum to 0.30000000000000004, which is greater than 0.3,
            // but the decimal sum is exactly 0.3.
            if (bins.Sum(bn => Convert.ToDecimal(bn.Allocated)) > Convert.ToDecimal(currentAllocation.DocumentRows[currentAllocation.CurrentPosition].Picked[currentAllocation.PickedCurrentPosition].Quantity))
                throw new Exception(string.Format(Translations.Translation.GetTranslatedMessage("DORBEFEN_AllocQnIsTooBig")));

            // Only the edited row's Allocated is stored. The reload that follows rebuilds the
            // table from the model, so other unsaved table edits are replaced by model values.
            currentAllocation.DocumentRows[currentAllocation.CurrentPosition].Picked[currentAllocation.PickedCurrentPosition].BinAllocations[position].Allocated = Convert.ToDouble(alloc.GetValue("Alloc", position));
            ReloadForm(binAllocationForm, currentAllocation);
        }

        /// <summary>
        /// Replaces the bin of one allocation row on the current picked row. Its Allocated and
        /// other quantities stay as they are.
        /// </summary>
        public static void UpdateBinCode(Form binAllocationForm, int binAbsEntry, int binPosition)
        {
            int newBinId = binAbsEntry;
            var currentAllocation = GetUIAllocation(binAllocationForm);

            // Choosing the bin the row already has is a no-op, with no reload.
            if (currentAllocation.DocumentRows[currentAllocation.CurrentPosition]
                                 .Picked[currentAllocation.PickedCurrentPosition].BinAllocations[binPosition].BinAbsEntry == newBinId)
                return;

            // A bin may appear only once per picked row; choosing a bin used by another row throws
            // a translated error and leaves the model untouched.
            bool alreadyAdded = currentAllocation.DocumentRows[currentAllocation.CurrentPosition]
                                                 .Picked[currentAllocation.PickedCurrentPosition].BinAllocations
                                                 .Where(b => b.BinAbsEntry == newBinId).Count() > 0;
            if (alreadyAdded)
            {
                throw new Exception(string.Format(Translations.Translation.GetTranslatedMessage("DORBEFEN_BinIsAlreadyAdd")));
            }

            currentAllocation.DocumentRows[currentAllocation.CurrentPosition]
                .Picked[currentAllocation.PickedCurrentPosition].BinAllocations[binPosition].BinAbsEntry = newBinId;
            ReloadForm(binAllocationForm, currentAllocation);
        }

        /// <summary>
        /// Writes back only the current required row's picked rows. For each one, it deletes the
        /// pick order's allocation lines linked to that picked line and writes one line per bin
        /// with Allocated &gt; 0. It then refreshes the parent form according to the mode. It does
        /// nothing when the pick was not cached for this form.
        /// </summary>
        public static void UpdatePickOrder(Form binAllocationForm)
        {
            if (_pickCache.ContainsKey(binAllocationForm.UniqueID))
            {
                var currentAllocation = GetUIAllocation(binAllocationForm);
                var pickOrder = _pickCache[binAllocationForm.UniqueID];


                // A placeholder row with LineNum -1 deletes and writes lines whose U_SnAndBnLine
                // is -1.
                for (int i = 0; i < currentAllocation.DocumentRows[currentAllocation.CurrentPosition].Picked.Count; i++)
                {
                    // Runs backwards so that DelRowAtPos does not shift lines that have not been
                    // checked yet.
                    for (int j = pickOrder.BinAllocations.Count - 1; j >= 0; j--)
                    {
                        pickOrder.BinAllocations.SetCurrentLine(j);
                        if (pickOrder.BinAllocations.U_SnAndBnLine ==
                            currentAllocation.DocumentRows[currentAllocation.CurrentPosition].Picked[i].LineNum)
                        {
                            pickOrder.BinAllocations.DelRowAtPos(j);
                        }
                    }

                    // Goes to the last line. If that line already holds a bin (U_BinAbsEntry not
                    // 0), Add() is called first so that the values below do not overwrite it.
                    pickOrder.BinAllocations.SetCurrentLine(pickOrder.BinAllocations.Count - 1);

                    if (pickOrder.BinAllocations.U_BinAbsEntry != 0)
                        pickOrder.BinAllocations.Add();

                    // add new allocations
                    for (int j = 0;
                        j < currentAllocation.DocumentRows[currentAllocation.CurrentPosition].Picked[i].BinAllocations.Count;
                        j++)
                    {
                        // Bins with zero allocation produce no line.
                        if (currentAllocation.DocumentRows[currentAllocation.CurrentPosition].Picked[i].BinAllocations[j].Allocated > 0)
                        {

                            // Each new line stores the bin, the picked line number it belongs to,
                            // and the quantity; then Add() is called.
                            pickOrder.BinAllocations.U_BinAbsEntry =
                                currentAllocation.DocumentRows[currentAllocation.CurrentPosition].Picked[i].BinAllocations[j]
                                                 .BinAbsEntry;
                            pickOrder.BinAllocations.U_SnAndBnLine = currentAllocation.DocumentRows[currentAllocation.CurrentPosition].Picked[i].LineNum;
                            pickOrder.BinAllocations.U_Quantity =
                                currentAllocation.DocumentRows[currentAllocation.CurrentPosition].Picked[i].BinAllocations[j]
                                                 .Allocated;
                            pickOrder.BinAllocations.Add();
                        }
                    }
                }

                // The parent form is found by the UID stored at Fill time.
                var parentForm = ConnectionHolder.Application.Forms.Item(_parentFormsUids[binAllocationForm.UniqueID]);
                if (currentAllocation.Mode == BinManageType.None)
                {
                    // The required line is located by its line number, since rows skipped in
                    // GetBinAllocationFromPick (no item code or not bin-enabled) shift indices.
                    int reqLineNum = currentAllocation.DocumentRows[currentAllocation.CurrentPosition].LineNum;
                    // When no line number matches, the loop ends with the cursor on the last
                    // required line.
                    for (int r = 0; r < pickOrder.RequiredItems.Count; r++)
                    {
                        pickOrder.RequiredItems.SetCurrentLine(r);
                        if (pickOrder.RequiredItems.U_LineNum == reqLineNum)
                            break;
                    }
                    ((PickOrderRequiredItems)pickOrder.RequiredItems).SetBinAllocations();

                    // Loads the updated pick order back into the parent form.
                    pickOrder.LoadToForm(parentForm);

                }
                // Batch mode reloads the batches for the parent grid's first selected row; with no
                // selection, the parent is not refreshed.
                if (currentAllocation.Mode == BinManageType.Batches)
                {
                    var grdItms = parentForm.Items.Item("grdItms").Specific as Grid;
                    if (grdItms.Rows.SelectedRows != null && grdItms.Rows.SelectedRows.Count > 0)
                    {
                        var rowIdx = grdItms.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder);

                        CylaLia.ProcessForce.UI.Events.Helpers.PickOrderHelper.LoadBatchesForSelectedLine(parentForm, rowIdx, true);
                    }
                }
                // Marks the parent as changed unless it is in add mode, so the user is prompted to
                // save.
                if (parentForm.Mode != BoFormMode.fm_ADD_MODE)
                    parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }

        /// <summary>
        /// Switches the form to another required row. In update mode it first asks; "Yes" (button
        /// 1) sets OK mode and continues, and any other answer cancels the move.
        /// </summary>
        public static void Move(Form binAllocationForm, Direction direction)
        {
            if (binAllocationForm.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                if (ConnectionHolder.Application.MessageBox(Translations.Translation.GetTranslatedMessage("DORBEFEN_POR_BinAllocMoveMsg"), 1, Translations.Translation.GetTranslatedMessage("Yes"), Translations.Translation.GetTranslatedMessage("No")) == 1)
                    binAllocationForm.Mode = BoFormMode.fm_OK_MODE;
                else
                    return;
            }
            var allocation = GetUIAllocation(binAllocationForm);
            // Only UP and DOWN move; any other Direction still reloads the current row.
            if (direction == Direction.UP)
                allocation.Up();
            else if (direction == Direction.DOWN)
                allocation.Down();
            ReloadForm(binAllocationForm, allocation);
        }

        /// <summary>
        /// Clears one user data source on the parent form: AssgForm in None mode, udsChild in
        /// Batches mode, and nothing in Serials mode.
        /// </summary>
        public static void ClearParentUDS(Form binAllocationForm)
        {
            var currentAllocation = GetUIAllocation(binAllocationForm);
            var parentForm = ConnectionHolder.Application.Forms.Item(_parentFormsUids[binAllocationForm.UniqueID]);
            if (currentAllocation.Mode == BinManageType.None)
            {
                parentForm.DataSources.UserDataSources.Item("AssgForm").ValueEx = "";
            }
            if (currentAllocation.Mode == BinManageType.Batches)
            {
                parentForm.DataSources.UserDataSources.Item("udsChild").ValueEx = "";
            }
        }
    }
}
