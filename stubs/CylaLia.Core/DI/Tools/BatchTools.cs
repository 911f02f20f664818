// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: whether a
// batch of an item may not be issued, as the pick order's batch selector asks before it picks one: its
// status (OBTN Status) is 1 (not accessible) or 2 (locked).

using CylaLia.Core.DI.Database;

namespace CylaLia.Core.DI.Tools
{
    public static class BatchTools
    {
        public static bool BatchIsLockedOrNotAccesible(string token, string itemCode, string batchNumber)
        {
            var query = new QueryManager
            {
                CommandText = "SELECT COUNT(*) FROM \"OBTN\" T0 WHERE T0.\"ItemCode\" = @ItemCode AND T0.\"DistNumber\" = @Batch AND T0.\"Status\" IN ('1', '2')"
            };
            query.AddParameter("ItemCode", itemCode ?? string.Empty);
            query.AddParameter("Batch", batchNumber ?? string.Empty);
            using (CTRecordset rs = query.Execute(token))
                return System.Convert.ToInt32(rs.Fields.Item(0).Value) > 0;
        }
    }
}
