using CylaLia.Core.DI.Database;
using System.Collections.Generic;
using System.Linq;
using System;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        /// <summary>Queries of the pick orders and pick receipts.</summary>
        public static partial class PickAndPackQueries
        {
            /// <summary>The DocEntry the next pick order added gets (one more than the highest so far).</summary>
            public static int GetPickOrderNextDocEntry(string token)
            {
                using (var rs = new CTRecordset(token))
                {
                    rs.DoQuery("SELECT COALESCE(MAX(T0.\"DocEntry\"), 0) + 1 FROM \"@DORBEFEN_OPOR\" T0");
                    return System.Convert.ToInt32(rs.Fields.Item(0).Value);
                }
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class PickAndPackQueries
        {
            /// <summary>How many pick receipt lines (@DORBEFEN_PRE1) carry a classification.</summary>
            public static int GetClassificationCountForPre1(string token)
            {
                using (var rs = new CTRecordset(token))
                {
                    rs.DoQuery("SELECT COUNT(*) FROM \"@DORBEFEN_PRE1\" T0 WHERE IFNULL(T0.\"U_Classification\", '') <> ''");
                    return System.Convert.ToInt32(rs.Fields.Item(0).Value);
                }
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class PickAndPackQueries
        {
            /// <summary>
            /// The co-product and scrap lines that the manufacturing order's operations (their line numbers in
            /// DORBEFEN_MOR12) give out, as the operation binding keeps them (DORBEFEN_MOR14): the component's type
            /// (Type: CP, SC) and its line number in its own table (U_LineNum, the binding's U_BaseLine).
            /// </summary>
            public static CTRecordset GetReceiptItemsFromOperations(string token, int morEntry, IEnumerable<int> operationLines)
            {
                return OperationComponents(token, morEntry, operationLines, "'CP', 'SC'");
            }

            /// <summary>The item lines (type IT) that the manufacturing order's operations take in, as above (U_LineNum).</summary>
            public static CTRecordset GetIssueItemsFromOperations(string token, int morEntry, IEnumerable<int> operationLines)
            {
                return OperationComponents(token, morEntry, operationLines, "'IT'");
            }

            private static CTRecordset OperationComponents(string token, int morEntry, IEnumerable<int> operationLines, string types)
            {
                var rs = new CTRecordset(token);
                List<object> parameters = new List<object> { morEntry };
                parameters.AddRange(operationLines.Distinct().Cast<object>());
                string lines = string.Join(", ", parameters.Skip(1).Select((p, i) => "@p" + (i + 1)));
                rs.DoQuery(
                    "SELECT DISTINCT T1.\"U_ItemType\" AS \"Type\", CAST(T1.\"U_BaseLine\" AS INTEGER) AS \"U_LineNum\" " +
                    "FROM \"@DORBEFEN_MOR12\" T0 INNER JOIN \"@DORBEFEN_MOR14\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" AND T1.\"U_RtgOprCode\" = T0.\"U_RtgOprCode\" " +
                    "WHERE T0.\"DocEntry\" = @p0 AND T0.\"U_LineNum\" IN (" + (lines.Length == 0 ? "NULL" : lines) + ") AND T1.\"U_ItemType\" IN (" + types + ")",
                    parameters.ToArray());
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class PickAndPackQueries
        {
            /// <summary>
            /// The manually issued item lines (U_LineNum of @DORBEFEN_MOR3, issue type M) of the order that
            /// its operation lines given (U_LineNum of @DORBEFEN_MOR12) take in: the operations' input lines
            /// (@DORBEFEN_MOR14, direction I, item type IT) name them as their base line.
            /// </summary>
            public static CTRecordset GetIssueItemsFromOperations(string token, int docEntry, List<int> operationLines)
            {
                var names = operationLines.Select((line, i) => "@L" + i).ToList();
                var query = new QueryManager
                {
                    CommandText = "SELECT DISTINCT T4.\"U_LineNum\" FROM \"@DORBEFEN_MOR12\" T0 " +
                                  "INNER JOIN \"@DORBEFEN_MOR14\" T3 ON T0.\"DocEntry\" = T3.\"DocEntry\" AND T0.\"U_OprCode\" = T3.\"U_OprCode\" AND T3.\"U_Direction\" = 'I' AND T0.\"U_RtgOprCode\" = T3.\"U_RtgOprCode\" " +
                                  "INNER JOIN \"@DORBEFEN_MOR3\" T4 ON T0.\"DocEntry\" = T4.\"DocEntry\" AND T3.\"U_ItemType\" = 'IT' AND T3.\"U_BaseLine\" = T4.\"U_LineNum\" AND T3.\"U_ItemCode\" = T4.\"U_ItemCode\" " +
                                  "WHERE T0.\"DocEntry\" = @DocEntry AND T4.\"U_IssueType\" = 'M' AND T0.\"U_LineNum\" IN (" + (names.Count == 0 ? "NULL" : string.Join(", ", names)) + ") " +
                                  "ORDER BY T4.\"U_LineNum\""
                };
                query.AddParameter("DocEntry", docEntry);
                for (int i = 0; i < operationLines.Count; i++)
                    query.AddParameter("L" + i, operationLines[i]);
                return query.Execute(token);
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class PickAndPackQueries
        {
            /// <summary>
            /// Whether one of the serials (manufacturer serial, internal serial or batch id) already stands in OSRN
            /// for the item: quantityOSRQ is its quantity in the warehouse (OSRQ; 0 when it is not there, an in-stock
            /// one found first) and outTuple the serial found (item, internal serial, manufacturer serial, batch id).
            /// </summary>
            public static bool CheckIfThereIsSerialInOSRN(string token, string itemCode, string whsCode, List<string> mnfSerialNumbers,
                List<string> intSerialNumbers, List<string> batchIds, out int quantityOSRQ, out Tuple<string, string, string, string> outTuple)
            {
                quantityOSRQ = 0;
                var parameters = new List<object> { itemCode, whsCode };
                string where = SerialConditions(parameters, "T0.\"MnfSerial\"", "T0.\"DistNumber\"", "T0.\"LotNumber\"", mnfSerialNumbers, intSerialNumbers, batchIds);
                outTuple = null;
                if (where == null)
                    return false;
                using (var rs = new CTRecordset(token))
                {
                    rs.DoQuery("SELECT T0.\"ItemCode\", T0.\"DistNumber\", T0.\"MnfSerial\", T0.\"LotNumber\", COALESCE(T1.\"Quantity\", 0) AS \"Quantity\" " +
                        "FROM \"OSRN\" T0 LEFT JOIN \"OSRQ\" T1 ON T1.\"ItemCode\" = T0.\"ItemCode\" AND T1.\"SysNumber\" = T0.\"SysNumber\" AND T1.\"WhsCode\" = @p1 " +
                        "WHERE T0.\"ItemCode\" = @p0 AND (" + where + ") ORDER BY 5 DESC", parameters.ToArray());
                    if (rs.EoF)
                        return false;
                    quantityOSRQ = Convert.ToInt32(rs.Fields.Item("Quantity").Value);
                    outTuple = SerialFound(rs);
                    return true;
                }
            }

            /// <summary>
            /// Whether one of the serials stands on a picked line of a pick receipt (@DORBEFEN_PRE2); outTuple is the
            /// receipt's number and the serial found (internal serial, manufacturer serial, batch id).
            /// </summary>
            public static bool CheckIfThereIsSerialAtPickedItemsOfPickReceipt(string token, List<string> mnfSerialNumbers,
                List<string> intSerialNumbers, List<string> batchIds, out Tuple<string, string, string, string> outTuple)
            {
                var parameters = new List<object>();
                string where = SerialConditions(parameters, "T1.\"U_SnMnfNumber\"", "T1.\"U_SnDistNumber\"", "T1.\"U_SnLotNumber\"", mnfSerialNumbers, intSerialNumbers, batchIds);
                outTuple = null;
                if (where == null)
                    return false;
                using (var rs = new CTRecordset(token))
                {
                    rs.DoQuery("SELECT T0.\"DocNum\", T1.\"U_SnDistNumber\", T1.\"U_SnMnfNumber\", T1.\"U_SnLotNumber\" " +
                        "FROM \"@DORBEFEN_OPRE\" T0 INNER JOIN \"@DORBEFEN_PRE2\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" WHERE " + where, parameters.ToArray());
                    if (rs.EoF)
                        return false;
                    outTuple = SerialFound(rs);
                    return true;
                }
            }

            private static Tuple<string, string, string, string> SerialFound(CTRecordset rs)
            {
                return Tuple.Create(Convert.ToString(rs.Fields.Item(0).Value), Convert.ToString(rs.Fields.Item(1).Value),
                    Convert.ToString(rs.Fields.Item(2).Value), Convert.ToString(rs.Fields.Item(3).Value));
            }

            // "field IN (@pN, ...)" for each list with values, joined by OR; null when all are empty.
            private static string SerialConditions(List<object> parameters, string mnfField, string intField, string batchField, params List<string>[] lists)
            {
                var fields = new[] { mnfField, intField, batchField };
                var conditions = new List<string>();
                for (int i = 0; i < fields.Length; i++)
                {
                    if (lists[i] == null || lists[i].Count == 0)
                        continue;
                    conditions.Add(fields[i] + " IN (" + string.Join(", ", lists[i].Select(v => { parameters.Add(v); return "@p" + (parameters.Count - 1); })) + ")");
                }
                return conditions.Count == 0 ? null : string.Join(" OR ", conditions);
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class PickAndPackQueries
        {
            /// <summary>
            /// The SQL text (for the batch selector's table of selected batches) of the batches of an item
            /// given by number: one row per batch (OBTN) with its Batch, SysNum, Status, ExpDate, AdmDate,
            /// and BatchQty, BinAlloc, BinCode and LineNum for the selector to fill.
            /// </summary>
            public static string GetInformationsForSelectedBatches(string itemCode, List<string> batches)
            {
                var names = batches.Select((batch, i) => "@B" + i).ToList();
                var query = new QueryManager
                {
                    CommandText = "SELECT T0.\"DistNumber\" AS \"Batch\", T0.\"SysNumber\" AS \"SysNum\", 0.0 AS \"BatchQty\", 0.0 AS \"BinAlloc\", " +
                                  "CAST('' AS NVARCHAR(228)) AS \"BinCode\", 0 AS \"LineNum\", T0.\"Status\", T0.\"ExpDate\", T0.\"InDate\" AS \"AdmDate\" " +
                                  "FROM \"OBTN\" T0 WHERE T0.\"ItemCode\" = @ItemCode AND T0.\"DistNumber\" IN (" + (names.Count == 0 ? "NULL" : string.Join(", ", names)) + ") " +
                                  "ORDER BY T0.\"SysNumber\""
                };
                query.AddParameter("ItemCode", itemCode ?? string.Empty);
                for (int i = 0; i < batches.Count; i++)
                    query.AddParameter("B" + i, batches[i]);
                return query.GetPreparedSQL();
            }

            /// <summary>The quantity in stock of a batch (or, with no batch, of an item) in a bin (OBBQ / OIBQ).</summary>
            public static double GetBinOnHandQuantity(string token, string itemCode, string batchNumber, int binAbsEntry)
            {
                var query = new QueryManager
                {
                    CommandText = string.IsNullOrEmpty(batchNumber)
                        ? "SELECT IFNULL(SUM(T0.\"OnHandQty\"), 0) FROM \"OIBQ\" T0 WHERE T0.\"ItemCode\" = @ItemCode AND T0.\"BinAbs\" = @BinAbs"
                        : "SELECT IFNULL(SUM(T0.\"OnHandQty\"), 0) FROM \"OBBQ\" T0 INNER JOIN \"OBTN\" T1 ON T1.\"AbsEntry\" = T0.\"SnBMDAbs\" " +
                          "WHERE T0.\"ItemCode\" = @ItemCode AND T0.\"BinAbs\" = @BinAbs AND T1.\"DistNumber\" = @Batch"
                };
                query.AddParameter("ItemCode", itemCode ?? string.Empty);
                query.AddParameter("BinAbs", binAbsEntry);
                query.AddParameter("Batch", batchNumber ?? string.Empty);
                using (CTRecordset rs = query.Execute(token))
                    return System.Convert.ToDouble(rs.Fields.Item(0).Value);
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class PickAndPackQueries
        {
            /// <summary>
            /// A row when the general settings create batches on manufacturing orders (@DORBEFEN_CONFIG U_BatchCreate Y):
            /// the pick receipt's copy from all orders or their products then lists the orders in the data selector.
            /// </summary>
            public static CTRecordset CheckIfToUseDataSelectorForMORS(string token)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT 1 FROM \"@DORBEFEN_CONFIG\" WHERE \"U_BatchCreate\" = @p0", "Y");
                return rs;
            }
        }
    }
}
