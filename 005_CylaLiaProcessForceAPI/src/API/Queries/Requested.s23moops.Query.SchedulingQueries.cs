using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SchedulingQueries
        {
            /// <summary>
            /// Per resource line of the manufacturing order that has operation time recordings
            /// (DORBEFEN_OTR1 on the order, U_BaseLineNum = U_LineNum of DORBEFEN_MOR16), one row
            /// each: the line number and the quantity receipted on it, in that column order.
            /// </summary>
            public static CTRecordset GEtReceiptedQuantityForMOR(string token, int docEntry)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT CAST(T0.\"U_BaseLineNum\" AS INTEGER) AS \"LineNum\", " +
                    "CAST(SUM(COALESCE(T0.\"U_ReceiptedQty\", 0)) AS FLOAT) AS \"ReceiptedQty\" " +
                    "FROM \"@DORBEFEN_OTR1\" T0 WHERE T0.\"U_BaseEntry\" = @p0 AND T0.\"U_BaseLineNum\" IS NOT NULL " +
                    "GROUP BY T0.\"U_BaseLineNum\"",
                    docEntry);
                return rs;
            }
        }
    }
}
