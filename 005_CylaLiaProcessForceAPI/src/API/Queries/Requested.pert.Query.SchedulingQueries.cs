using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SchedulingQueries
        {
            /// <summary>
            /// Per routing operation of the manufacturing order that has operation time recordings
            /// (DORBEFEN_OTR1, on the order's resource lines): the earliest recorded start, the
            /// latest recorded end (the latest start while no recording has ended) and the
            /// operation's line number (U_LineNum of DORBEFEN_MOR12), in that column order.
            /// </summary>
            public static CTRecordset GetMinAndMaxActualDateTimesForOperationsRelations(string token, int docEntry)
            {
                const string start = "ADD_SECONDS(T0.\"U_StartDate\", CAST(IFNULL(T0.\"U_StartTime\", 0) / 100 AS INTEGER) * 3600 + MOD(IFNULL(T0.\"U_StartTime\", 0), 100) * 60)";
                const string end = "ADD_SECONDS(T0.\"U_EndDate\", CAST(IFNULL(T0.\"U_EndTime\", 0) / 100 AS INTEGER) * 3600 + MOD(IFNULL(T0.\"U_EndTime\", 0), 100) * 60)";
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT MIN(" + start + ") AS \"MinActual\", IFNULL(MAX(" + end + "), MAX(" + start + ")) AS \"MaxActual\", " +
                    "CAST(T2.\"U_LineNum\" AS INTEGER) AS \"LineNum\" " +
                    "FROM \"@DORBEFEN_OTR1\" T0 " +
                    "INNER JOIN \"@DORBEFEN_MOR16\" T1 ON T1.\"DocEntry\" = T0.\"U_BaseEntry\" AND T1.\"U_LineNum\" = T0.\"U_BaseLineNum\" " +
                    "INNER JOIN \"@DORBEFEN_MOR12\" T2 ON T2.\"DocEntry\" = T1.\"DocEntry\" AND T2.\"U_RtgOprCode\" = T1.\"U_RtgOprCode\" " +
                    "WHERE T0.\"U_BaseEntry\" = @p0 AND T0.\"U_StartDate\" IS NOT NULL " +
                    "GROUP BY T2.\"U_LineNum\"",
                    docEntry);
                return rs;
            }

            /// <summary>
            /// The quantities of a routing operation of the manufacturing order, one row each: its
            /// type ("Planned": the operation's result quantity; "Actual", "Scraps", "Rework": the
            /// receipted, scrap and rework quantities of the time recordings on its resource lines)
            /// and the quantity.
            /// </summary>
            public static CTRecordset GetQuantities(string token, int docEntry, int rtgOprCode)
            {
                const string recordings = "FROM \"@DORBEFEN_OTR1\" R " +
                    "INNER JOIN \"@DORBEFEN_MOR16\" T1 ON T1.\"DocEntry\" = R.\"U_BaseEntry\" AND T1.\"U_LineNum\" = R.\"U_BaseLineNum\" " +
                    "WHERE R.\"U_BaseEntry\" = @p0 AND T1.\"U_RtgOprCode\" = @p1";
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT 'Planned' AS \"Type\", CAST(IFNULL(T0.\"U_Result\", 0) AS FLOAT) AS \"Quantity\" FROM \"@DORBEFEN_MOR12\" T0 " +
                    "WHERE T0.\"DocEntry\" = @p0 AND T0.\"U_RtgOprCode\" = @p1 " +
                    "UNION ALL SELECT 'Actual', CAST(IFNULL(SUM(R.\"U_ReceiptedQty\"), 0) AS FLOAT) " + recordings + " " +
                    "UNION ALL SELECT 'Scraps', CAST(IFNULL(SUM(R.\"U_ScrapQty\"), 0) AS FLOAT) " + recordings + " " +
                    "UNION ALL SELECT 'Rework', CAST(IFNULL(SUM(R.\"U_ReworkQty\"), 0) AS FLOAT) " + recordings,
                    docEntry, rtgOprCode);
                return rs;
            }
        }
    }
}
