using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class PickAndPackQueries
        {
            /// <summary>
            /// The bins of the warehouse that hold the item (OIBQ): bin AbsEntry and quantity on hand, by
            /// bin code. The pick order's own allocations are the screen's to show, so its DocEntry
            /// changes nothing here.
            /// </summary>
            public static CTRecordset BinQtyForitemNotManagedItem(string token, string itemCode, string whsCode, int pickOrderDocEntry)
            {
                var query = new QueryManager
                {
                    CommandText = "SELECT T0.\"BinAbs\", T0.\"OnHandQty\" FROM \"OIBQ\" T0 INNER JOIN \"OBIN\" T1 ON T1.\"AbsEntry\" = T0.\"BinAbs\" " +
                                  "WHERE T0.\"ItemCode\" = @ItemCode AND T0.\"WhsCode\" = @WhsCode AND T0.\"OnHandQty\" > 0 ORDER BY T1.\"BinCode\""
                };
                query.AddParameter("ItemCode", itemCode);
                query.AddParameter("WhsCode", whsCode);
                return query.Execute(token);
            }

            /// <summary>The bins of the warehouse that hold the item's batch (OBBQ): bin AbsEntry and quantity on hand, by bin code.</summary>
            public static CTRecordset BinQtyForItemManagedByBatches(string token, string batchNumber, string itemCode, string whsCode, int pickOrderDocEntry)
            {
                var query = new QueryManager
                {
                    CommandText = "SELECT T0.\"BinAbs\", T0.\"OnHandQty\" FROM \"OBBQ\" T0 INNER JOIN \"OBTN\" T2 ON T2.\"AbsEntry\" = T0.\"SnBMDAbs\" " +
                                  "INNER JOIN \"OBIN\" T1 ON T1.\"AbsEntry\" = T0.\"BinAbs\" " +
                                  "WHERE T0.\"ItemCode\" = @ItemCode AND T0.\"WhsCode\" = @WhsCode AND T2.\"DistNumber\" = @Batch AND T0.\"OnHandQty\" > 0 ORDER BY T1.\"BinCode\""
                };
                query.AddParameter("ItemCode", itemCode);
                query.AddParameter("WhsCode", whsCode);
                query.AddParameter("Batch", batchNumber ?? string.Empty);
                return query.Execute(token);
            }
        }
    }
}
