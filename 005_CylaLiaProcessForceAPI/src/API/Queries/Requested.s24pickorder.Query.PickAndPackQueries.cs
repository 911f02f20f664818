using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;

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
