// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the bins
// of a warehouse that hold an item (of a batch, when the item is managed by batches) in first-in or
// last-in order, as the pick order's bin allocation screen allocates by them. Which bin took its stock
// first the stand-in's tables do not keep: the order of the bins' stock records (OIBQ / OBBQ AbsEntry)
// stands for it.

using System.Collections.Generic;
using CylaLia.Core.DI.Database;

namespace CylaLia.Core.DI.Tools
{
    public static partial class ItemUtils
    {
        public static List<int> GetItemFIFOBinsWitnOnHandQty(string token, string itemCode, string batchNumber, string whsCode)
        {
            return BinsWithOnHand(token, itemCode, batchNumber, whsCode, "ASC");
        }

        public static List<int> GetItemLIFOBinsWitnOnHandQty(string token, string itemCode, string batchNumber, string whsCode)
        {
            return BinsWithOnHand(token, itemCode, batchNumber, whsCode, "DESC");
        }

        private static List<int> BinsWithOnHand(string token, string itemCode, string batchNumber, string whsCode, string order)
        {
            var query = new QueryManager();
            if (GetItemManageType(token, itemCode) == "B")
            {
                query.CommandText = "SELECT T0.\"BinAbs\" FROM \"OBBQ\" T0 INNER JOIN \"OBTN\" T1 ON T1.\"AbsEntry\" = T0.\"SnBMDAbs\" " +
                                    "WHERE T0.\"ItemCode\" = @ItemCode AND T0.\"WhsCode\" = @WhsCode AND T1.\"DistNumber\" = @Batch AND T0.\"OnHandQty\" > 0 " +
                                    "ORDER BY T0.\"AbsEntry\" " + order;
                query.AddParameter("Batch", batchNumber ?? string.Empty);
            }
            else
            {
                query.CommandText = "SELECT T0.\"BinAbs\" FROM \"OIBQ\" T0 WHERE T0.\"ItemCode\" = @ItemCode AND T0.\"WhsCode\" = @WhsCode AND T0.\"OnHandQty\" > 0 " +
                                    "ORDER BY T0.\"AbsEntry\" " + order;
            }
            query.AddParameter("ItemCode", itemCode);
            query.AddParameter("WhsCode", whsCode);
            var bins = new List<int>();
            using (CTRecordset rs = query.Execute(token))
            {
                while (!rs.EoF)
                {
                    bins.Add(System.Convert.ToInt32(rs.Fields.Item(0).Value));
                    rs.MoveNext();
                }
            }
            return bins;
        }
    }
}
