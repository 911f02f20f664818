/*
 * Builds the node list for a batch traceability chart around one item batch. Retrieve first loads
 * item names, units of measure and procurement methods, plus per-batch attributes, into
 * dictionaries. It then walks the trace recordset and turns each from/to row into PertData nodes
 * linked by predecessor ids. Nodes are deduplicated by an Id made of item code plus batch system
 * number. GetData returns the result, so Retrieve must run first. Batch dates are formatted with a
 * pattern built from the company date settings when the object is constructed.
 */
using CylaLia.Core.ApplicationAdapter;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.LookUps;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.ProcessForce.API.Queries.ItemDetails;
using CylaLia.ProcessForce.Gantt.Controls.Pert.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.Tools.BatchTraceability
{
    /// <summary>
    /// Each instance serves one item/batch pair, and its lookup dictionaries are rebuilt on each
    /// Retrieve call.
    /// </summary>
    public class BatchTraceabilityDataRetriever
    {
        /// <summary>
        /// Passed unchanged to every query this class runs.
        /// </summary>
        private string Token;
        public string ItemCode { get; private set; }
        public string Batch { get; private set; }
        /// <summary>
        /// One PertData per distinct Id, filled by Retrieve and copied out by GetData.
        /// </summary>
        private List<PertData> Data { get; set; }
        /// <summary>
        /// Filled by GetEdges and read by CalculateTree; each edge links a from item/batch to a to
        /// item/batch with quantities.
        /// </summary>
        private List<BatchTraceEdge> Edges { get; set; }
        private List<BatchTraceNode> Nodes { get; set; }
        /// <summary>
        /// Keyed by item code and filled by InitializeItemData; the first row seen for a code wins.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> UnitOfMeasures { get; set; }
        private System.Collections.Generic.Dictionary<string, string> ProcurementMethods { get; set; }
        private System.Collections.Generic.Dictionary<string, string> Names { get; set; }
        /// <summary>
        /// .NET custom date pattern produced by GetDateFormat, used to turn batch manufacturing and
        /// expiry dates into text.
        /// </summary>
        private string DateFormat { get; set; }
        /// <summary>
        /// Outer key is item code, inner key is the batch system number as a string.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, TemporaryBatchData>> TempBatchData { get; set; }
        /// <summary>
        /// GetDateFormat runs a query, so constructing the object already reads from the database.
        /// </summary>
        public BatchTraceabilityDataRetriever(string token, string itemCode, string batch)
        {
            Token = token;
            ItemCode = itemCode;
            Batch = batch;
            Data = new List<PertData>();
            Edges = new List<BatchTraceEdge>();
            Nodes = new List<BatchTraceNode>();
            UnitOfMeasures = new System.Collections.Generic.Dictionary<string, string>(1);
            ProcurementMethods = new System.Collections.Generic.Dictionary<string, string>(1);
            Names = new System.Collections.Generic.Dictionary<string, string>(1);
            DateFormat = GetDateFormat();
            TempBatchData = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, TemporaryBatchData>>(1);
        }

        /// <summary>
        /// Item and batch lookups are loaded before the loop because GetItemName and GetBatchData
        /// read them for every new node.
        /// </summary>
        public void Retrieve()
        {
            try
            {
                InitializeItemData();
                InitializeBatchData();

                // The bar starts with a maximum of 1 and is resized to the record count once the
                // trace query has run.
                using (ProgressBarTool progressBar = new ProgressBarTool(ConnectionHolder.Application.StatusBar, 1, ""))
                {
                    progressBar.Message = Translation.GetTranslatedMessage("DORBEFEN_BtchTrbCollecting");
                    progressBar.ShowCount = true;
                    using (var rs = new ItemDetailsBaseQuerties().GetBatchTrace(Token, ItemCode, Batch))
                    {
                        int cnt = rs.RecordCount;
                        progressBar.Maximum = cnt;
                        if (cnt != 0)
                        {
                            // Buy and make labels are translated once, outside the loop, and
                            // reused for every row.
                            string textBuy = Translation.GetTranslatedMessage("DORBEFEN_PERT_BUY");
                            string textMake = Translation.GetTranslatedMessage("DORBEFEN_PERT_MAKE");
                            for (int a = 0; a < cnt; a++)
                            {
                                string fromItemCode = rs.Fields.Item("FromItemCode").Value;
                                string fromSysNo = rs.Fields.Item("FromSysNum").Value.ToString();
                                double fromQuantity = rs.Fields.Item("FromQty").Value;
                                string fromUnitOfMeasure = rs.Fields.Item("FromUoM").Value;
                                // A raw type of "B" gets the buy label; any other value, including
                                // empty, gets the make label.
                                string fromType = rs.Fields.Item("FromType").Value == "B" ? textBuy : textMake;
                                string toItemCode = rs.Fields.Item("ToItemCode").Value;
                                string toSysNo = rs.Fields.Item("ToSysNum").Value.ToString();
                                double toQuantity = rs.Fields.Item("ToQty").Value;
                                string toUnitOfMeasure = rs.Fields.Item("ToUoM").Value;
                                string toType = rs.Fields.Item("ToType").Value == "B" ? textBuy : textMake;
                                string fromDescription = rs.Fields.Item("FromItemRevisionDesc").Value;
                                string toDescription = rs.Fields.Item("ToItemRevisionDesc").Value;
                                // Null descriptions become empty strings before they reach
                                // PertData.
                                if (fromDescription == null) fromDescription = string.Empty;
                                if (toDescription == null) toDescription = string.Empty;
                                // Id is item code followed by system number, e.g. item "A100" with
                                // system number 7 gives "A1007". The from node is added only if
                                // absent and gets no predecessor here; its predecessors come from
                                // rows where it is the to side.
                                if (Data.Where(x => x.Id == (fromItemCode + fromSysNo)).Count() == 0)
                                {
                                    var fromBatchData = GetBatchData(fromItemCode, fromSysNo);
                                    var pertData = new PertData($"{fromItemCode}{fromSysNo}", fromItemCode, GetItemName(fromItemCode), fromQuantity, fromUnitOfMeasure, fromType, fromBatchData.Item1, fromBatchData.Item2, fromBatchData.Item3, fromBatchData.Item4, fromBatchData.Item5, fromDescription);
                                    // Batch is compared with system numbers, so selection only
                                    // matches when Batch holds a system number, such as one
                                    // returned by GetSystemNo.
                                    pertData.IsSelected = (pertData.ItemCode == ItemCode && fromSysNo == Batch);

                                    Data.Add(pertData);
                                }
                                // A to node seen for the first time is created with this row's
                                // from node as its first predecessor.
                                if (Data.Where(x => x.Id == (toItemCode + toSysNo)).Count() == 0)
                                {
                                    var toBatchData = GetBatchData(toItemCode, toSysNo);
                                    var pertData = new PertData($"{toItemCode}{toSysNo}", toItemCode, GetItemName(toItemCode), toQuantity, toUnitOfMeasure, toType, toBatchData.Item1, toBatchData.Item2, toBatchData.Item3, toBatchData.Item4, toBatchData.Item5, toDescription);
                                    pertData.PredecessorId.Add(fromItemCode + fromSysNo);
                                    pertData.IsSelected = (pertData.ItemCode == ItemCode && toSysNo == Batch);
                                    Data.Add(pertData);
                                }
                                else
                                {
                                    // For an existing to node, the from Id is appended without
                                    // checking whether it is already in the list.
                                    var item = Data.Where(x => x.Id == (toItemCode + toSysNo)).FirstOrDefault();
                                    if(item != null) item.PredecessorId.Add(fromItemCode + fromSysNo);
                                }
                                // The cursor advances before the progress step, so the bar reaches
                                // Maximum after the last row.
                                rs.MoveNext();
                                progressBar.MoveForward(1);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rewraps the error with the same message, keeping the original as InnerException.
                throw new Exception(ex.Message, ex);
            }
            
        }

        /// <summary>
        /// No where fields are set, so every OITM row is read and cached.
        /// </summary>
        private void InitializeItemData()
        {
            Names.Clear();
            UnitOfMeasures.Clear();
            ProcurementMethods.Clear();

            var qm = new CylaLia.Core.DI.Database.QueryManager();
            qm.SimpleTableName = "OITM";
            qm.SetSimpleResultFields(new string[] { "ItemCode", "ItemName", "InvntryUom", "PrcrmntMtd" });
            using (var rs = qm.ExecuteSimpleParameters(Token))
            {
                int cnt = rs.RecordCount;
                // With no rows the dictionaries stay empty, and later lookups fall back to "" or
                // "U".
                if (cnt == 0) return;
                for (int a = 0; a < cnt; a++)
                {
                    string itemCode = rs.Fields.Item("ItemCode").Value;
                    string itemName = rs.Fields.Item("ItemName").Value;
                    string itemUnitOfMeasure = rs.Fields.Item("InvntryUom").Value;
                    string itemProcurementMethod = rs.Fields.Item("PrcrmntMtd").Value;
                    // Each dictionary keeps the first value for a code, so duplicate codes neither
                    // throw nor overwrite.
                    if (!Names.ContainsKey(itemCode))
                    {
                        Names.Add(itemCode, itemName);
                    }
                    if (!UnitOfMeasures.ContainsKey(itemCode))
                    {
                        UnitOfMeasures.Add(itemCode, itemUnitOfMeasure);
                    }
                    if (!ProcurementMethods.ContainsKey(itemCode))
                    {
                        ProcurementMethods.Add(itemCode, itemProcurementMethod);
                    }
                    rs.MoveNext();
                }
            }
        }

        /// <summary>
        /// Collects, by recursion over Edges, every trace link reachable from an item batch. Called
        /// with Both, it follows outgoing edges forward and incoming edges backward. Each recursive
        /// call is limited to the direction it came from, so a downstream walk never turns back
        /// upstream. A link is added to tree before recursing and is skipped if already present,
        /// which stops repeated visits. Example: edges A1→B2 and B2→C3 started at B2 with Both add
        /// B2→C3 going forward and A1→B2 going backward.
        /// </summary>
        private void CalculateTree(string itemCode, int batchNo, List<BatchTraceData> tree, Direction direction)
        {
            foreach (var edge in Edges)
            {
                if (edge.FromItemCode == itemCode && edge.FromBatchId == batchNo)
                {
                    // Forward links carry the edge quantities but take unit of measure and
                    // procurement method from the item lookups.
                    if ((direction == Direction.Both || direction == Direction.Forward)
                        && (tree.Where(x => x.FromItemCode == itemCode && x.FromBatchId == batchNo && x.ToItemCode == edge.ToItemCode && x.ToBatchId == edge.ToBatchId).FirstOrDefault() == null))
                    {
                        var trData = new BatchTraceData();
                        trData.FromItemCode = itemCode;
                        trData.FromBatchId = batchNo;
                        trData.FromQuantity = edge.FromQuantity;
                        trData.FromUnitOfMeasure = GetItemUnitOfMeasure(itemCode);
                        trData.FromType = GetItemProcurementMethod(itemCode);
                        trData.ToItemCode = edge.ToItemCode;
                        trData.ToBatchId = edge.ToBatchId;
                        trData.ToQuantity = edge.ToQuantity;
                        trData.ToUnitOfMeasure = GetItemUnitOfMeasure(edge.ToItemCode);
                        trData.ToType = GetItemProcurementMethod(edge.ToItemCode);
                        tree.Add(trData);
                        CalculateTree(edge.ToItemCode, edge.ToBatchId, tree, Direction.Forward);
                    }
                }
                else if (edge.ToItemCode == itemCode && edge.ToBatchId == batchNo)
                {
                    if (direction == Direction.Both || direction == Direction.Backward)
                    {
                        if (tree.Where(x => x.FromItemCode == edge.FromItemCode && x.FromBatchId == edge.FromBatchId && x.ToItemCode == itemCode && x.ToBatchId == batchNo).FirstOrDefault() == null)
                        {
                            var trData = new BatchTraceData();
                            trData.FromItemCode = edge.FromItemCode;
                            trData.FromBatchId = edge.FromBatchId;
                            trData.FromQuantity = edge.FromQuantity;
                            trData.FromUnitOfMeasure = GetItemUnitOfMeasure(edge.FromItemCode);
                            trData.FromType = GetItemProcurementMethod(edge.FromItemCode);
                            trData.ToItemCode = itemCode;
                            trData.ToBatchId = batchNo;
                            trData.ToQuantity = edge.ToQuantity;
                            trData.ToUnitOfMeasure = GetItemUnitOfMeasure(itemCode);
                            trData.ToType = GetItemProcurementMethod(itemCode);
                            tree.Add(trData);
                            // The backward walk continues from the supplying batch, so only
                            // further upstream sources are collected.
                            CalculateTree(edge.FromItemCode, edge.FromBatchId, tree, Direction.Backward);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends every edge row to Edges without clearing it, so repeated calls add duplicates.
        /// </summary>
        private void GetEdges()
        {
            using (var rs = new HAHAItemDetailsQueries().GetBatchTraceEdges(Token))
            {
                int cnt = rs.RecordCount;
                if (cnt == 0) return;
                for (int a = 0; a < cnt; a++)
                {
                    var item = new BatchTraceEdge();
                    item.FromItemCode = rs.Fields.Item("FromItemCode").Value;
                    // Batch numbers are read straight from the record values into the edge's batch
                    // id fields.
                    item.FromBatchId = rs.Fields.Item("FromBatchNo").Value;
                    item.FromQuantity = rs.Fields.Item("FromQuantity").Value; ;
                    item.ToItemCode = rs.Fields.Item("ToItemCode").Value;
                    item.ToBatchId = rs.Fields.Item("ToBatchNo").Value;
                    item.ToQuantity = rs.Fields.Item("ToQuantity").Value;
                    Edges.Add(item);
                    rs.MoveNext();
                }
            }
        }

        /// <summary>
        /// Appends one node per row to Nodes, also without clearing the list first.
        /// </summary>
        private void GetNodes()
        {
            using (var rs = new HAHAItemDetailsQueries().GetBatchTraceNodes(Token))
            {
                int cnt = rs.RecordCount;
                if (cnt == 0) return;
                for (int a = 0; a < cnt; a++)
                {
                    var item = new BatchTraceNode();
                    item.ItemCode = rs.Fields.Item("ItemCode").Value;
                    item.BatchId = rs.Fields.Item("BatchNo").Value;
                    item.Quantity= rs.Fields.Item("Quantity").Value;
                    Nodes.Add(item);
                    rs.MoveNext();
                }
            }
        }

        /// <summary>
        /// Reads every OBTN row into TempBatchData. DateFormat is rebuilt here if it is empty,
        /// since the formatting below depends on it.
        /// </summary>
        private void InitializeBatchData()
        {
            TempBatchData.Clear();
            if (string.IsNullOrEmpty(DateFormat)) DateFormat = GetDateFormat();
            var qm = new CylaLia.Core.DI.Database.QueryManager();
            qm.SimpleTableName = "OBTN";
            qm.SetSimpleResultFields(new string[] { "ItemCode", "SysNumber", "DistNumber", "MnfDate", "ExpDate", "Status", "U_SupNumber" });
            using (var rs = qm.ExecuteSimpleParameters(Token))
            {
                int cnt = rs.RecordCount;
                if (cnt == 0) return;
                for (int a = 0; a < cnt; a++)
                {
                    string itemCode = rs.Fields.Item("ItemCode").Value;
                    string sysNo = rs.Fields.Item("SysNumber").Value.ToString();
                    string distNo = rs.Fields.Item("DistNumber").Value;
                    // Dates are turned into text with DateFormat here, so nodes receive
                    // preformatted strings.
                    string mnfDate = rs.Fields.Item("MnfDate").Value.ToString(DateFormat);
                    string expDate = rs.Fields.Item("ExpDate").Value.ToString(DateFormat);
                    string status = rs.Fields.Item("Status").Value.ToString();
                    string supNo = rs.Fields.Item("U_SupNumber").Value.ToString();
                    // Rows without an item code are skipped. Rows without a system number still
                    // create the item's inner dictionary but add no batch.
                    if (!string.IsNullOrEmpty(itemCode))
                    {
                        if (!TempBatchData.ContainsKey(itemCode))
                        {
                            TempBatchData.Add(itemCode, new Dictionary<string, TemporaryBatchData>(1));
                        }
                        if (!string.IsNullOrEmpty(sysNo))
                        {
                            if (!TempBatchData[itemCode].ContainsKey(sysNo))
                            {
                                TempBatchData[itemCode].Add(sysNo, new TemporaryBatchData());
                            }
                            // If the same item and system number appear twice, the later row
                            // overwrites the earlier values.
                            TempBatchData[itemCode][sysNo].DistNumber = distNo;
                            TempBatchData[itemCode][sysNo].SupBatchNumber = supNo;
                            // Any formatted date containing "1899" is stored as an empty string.
                            TempBatchData[itemCode][sysNo].MnfDate = mnfDate.Contains("1899") ? "" : mnfDate;
                            TempBatchData[itemCode][sysNo].ExpDate = expDate.Contains("1899") ? "" : expDate;
                            // Status "0" becomes Released, "1" becomes NotAccessible, and any
                            // other value becomes Locked.
                            TempBatchData[itemCode][sysNo].Status = status == "0" ? "Released" : (status == "1" ? "NotAccessible" : "Locked");
                        }
                    }
                    rs.MoveNext();
                }
            }
        }

        /// <summary>
        /// Unknown codes get an empty name rather than an exception.
        /// </summary>
        private string GetItemName(string itemCode)
        {
            return Names.ContainsKey(itemCode) ? Names[itemCode] : "";
        }

        private string GetItemUnitOfMeasure(string itemCode)
        {
            return UnitOfMeasures.ContainsKey(itemCode) ? UnitOfMeasures[itemCode] : "";
        }

        /// <summary>
        /// Unknown codes fall back to "U" instead of an empty string.
        /// </summary>
        private string GetItemProcurementMethod(string itemCode)
        {
            return ProcurementMethods.ContainsKey(itemCode) ? ProcurementMethods[itemCode] : "U";
        }

        /// <summary>
        /// The tuple order is DistNumber, MnfDate, ExpDate, Status, SupBatchNumber, matching the
        /// order Retrieve passes Item1 to Item5 to PertData. Empty input, an unknown item or an
        /// unknown batch all yield five empty strings.
        /// </summary>
        private Tuple<string, string, string, string, string> GetBatchData(string itemCode, string sysNo)
        {
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(sysNo)) return new Tuple<string, string, string, string, string>("", "", "", "", "");
            if (TempBatchData.ContainsKey(itemCode))
            {
                if (TempBatchData[itemCode].ContainsKey(sysNo))
                {
                    var bData = TempBatchData[itemCode][sysNo];
                    return new Tuple<string, string, string, string, string>(bData.DistNumber, bData.MnfDate, bData.ExpDate, bData.Status, bData.SupBatchNumber);
                }
                return new Tuple<string, string, string, string, string>("", "", "", "", "");
            }
            return new Tuple<string, string, string, string, string>("", "", "", "", "");
        }

        /// <summary>
        /// Builds the pattern from the DateFormat code and DateSep of the first OADM row. For
        /// example, code "3" with separator "/" gives "MM/dd/yyyy", and code "5" spells out the
        /// month name. Unknown codes use the day-month-two-digit-year layout with the stored
        /// separator.
        /// </summary>
        private string GetDateFormat()
        {
            try
            {
                var qm = new CylaLia.Core.DI.Database.QueryManager();
                qm.SimpleTableName = "OADM";
                qm.SetSimpleResultFields(new string[] { "DateFormat", "DateSep" });
                using (var rs = qm.ExecuteSimpleParameters(Token))
                {
                    // With no settings row, the fallback uses a space as separator: "dd MM yy".
                    if (rs.RecordCount == 0)
                    {
                        return string.Format("{0}{1}{2}{1}{3}", "dd", " ", "MM", "yy");
                    }
                    string fm = rs.Fields.Item("DateFormat").Value;
                    string sep = rs.Fields.Item("DateSep").Value;
                    switch (fm)
                    {
                        case "0": return string.Format("{0}{1}{2}{1}{3}", "dd", sep, "MM", "yy");
                        case "1": return string.Format("{0}{1}{2}{1}{3}", "dd", sep, "MM", "yyyy");
                        case "2": return string.Format("{0}{1}{2}{1}{3}", "MM", sep, "dd", "yy");
                        case "3": return string.Format("{0}{1}{2}{1}{3}", "MM", sep, "dd", "yyyy");
                        case "4": return string.Format("{0}{1}{2}{1}{3}", "yyyy", sep, "MM", "dd");
                        case "5": return string.Format("{0}{1}{2}{1}{3}", "dd", sep, "MMMM", "yyyy");
                        case "6": return string.Format("{0}{1}{2}{1}{3}", "yy", sep, "MM", "dd");
                        default: return string.Format("{0}{1}{2}{1}{3}", "dd", sep, "MM", "yy");
                    }
                }
            }
            catch
            {
            }
            // Any exception while querying is swallowed and the same space-separated fallback is
            // returned, so callers always get a pattern.
            return string.Format("{0}{1}{2}{1}{3}", "dd", " ", "MM", "yy");
        }

        /// <summary>
        /// Converts a batch distribution number into its system number by filtering OBTN on
        /// ItemCode and DistNumber. The value comes from the first matching row and is returned as
        /// a string. An empty item code or batch, or no match, returns "". Query errors are
        /// rewrapped with the same message.
        /// </summary>
        public static string GetSystemNo(string token, string itemCode, string batch)
        {
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(batch)) return "";
            try
            {
                var qm = new CylaLia.Core.DI.Database.QueryManager();
                qm.SimpleTableName = "OBTN";
                qm.SetSimpleResultFields(new string[] { "SysNumber" });
                qm.SetSimpleWhereFields(new string[] { "ItemCode", "DistNumber" });
                using (var rs = qm.ExecuteSimpleParameters(token, itemCode, batch))
                {
                    if (rs.RecordCount == 0) return "";
                    return rs.Fields.Item("SysNumber").Value.ToString();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns a new array of the current nodes; it is empty until Retrieve has added data.
        /// </summary>
        public PertData[] GetData()
        {
            return Data.ToArray();
        }
    }
}
