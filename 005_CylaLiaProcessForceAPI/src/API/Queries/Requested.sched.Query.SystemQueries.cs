using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The item's stock figures, one row: in the warehouse given its on hand (WhsQty), ordered
            /// (Ordered) and committed (Commited) quantities (OITW; 0 when the item has no line there),
            /// and over all warehouses their sums (AllWshQty, AllOrdered, AllCommited).
            /// </summary>
            public static CTRecordset GetWhsInfo(string token, string itemCode, string whsCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT " +
                    "COALESCE((SELECT W.\"OnHand\" FROM \"OITW\" W WHERE W.\"ItemCode\" = T0.\"ItemCode\" AND W.\"WhsCode\" = @p1), 0) AS \"WhsQty\", " +
                    "COALESCE((SELECT W.\"OnOrder\" FROM \"OITW\" W WHERE W.\"ItemCode\" = T0.\"ItemCode\" AND W.\"WhsCode\" = @p1), 0) AS \"Ordered\", " +
                    "COALESCE((SELECT W.\"IsCommited\" FROM \"OITW\" W WHERE W.\"ItemCode\" = T0.\"ItemCode\" AND W.\"WhsCode\" = @p1), 0) AS \"Commited\", " +
                    "COALESCE((SELECT SUM(W.\"OnHand\") FROM \"OITW\" W WHERE W.\"ItemCode\" = T0.\"ItemCode\"), 0) AS \"AllWshQty\", " +
                    "COALESCE((SELECT SUM(W.\"OnOrder\") FROM \"OITW\" W WHERE W.\"ItemCode\" = T0.\"ItemCode\"), 0) AS \"AllOrdered\", " +
                    "COALESCE((SELECT SUM(W.\"IsCommited\") FROM \"OITW\" W WHERE W.\"ItemCode\" = T0.\"ItemCode\"), 0) AS \"AllCommited\" " +
                    "FROM \"OITM\" T0 WHERE T0.\"ItemCode\" = @p0", itemCode, whsCode);
                return rs;
            }
        }
    }
}
