using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.CostingQueries
{
    public partial class CostingBaseQueries
    {
        /// <summary>
        /// The costed manufacturing order's header (@DORBEFEN_OMOR by DocEntry): SeriesId, SeriesName
        /// (NNM1), DocumentNo, ItemCode, ItemName (the order's description), RevisionCode, RevisionName,
        /// RoutingCode, PlannedQuantity (U_Quantity) and ActualQuantity (U_ActualQty).
        /// </summary>
        public CTRecordset GetCostedMorHeaderCosts(string token, int docEntry)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(
                "SELECT T0.\"Series\" AS \"SeriesId\", COALESCE(T1.\"SeriesName\", '') AS \"SeriesName\", T0.\"DocNum\" AS \"DocumentNo\", " +
                "T0.\"U_ItemCode\" AS \"ItemCode\", T0.\"U_Description\" AS \"ItemName\", T0.\"U_Revision\" AS \"RevisionCode\", " +
                "T0.\"U_RevisionName\" AS \"RevisionName\", T0.\"U_RtgCode\" AS \"RoutingCode\", " +
                "COALESCE(T0.\"U_Quantity\", 0) AS \"PlannedQuantity\", COALESCE(T0.\"U_ActualQty\", 0) AS \"ActualQuantity\" " +
                "FROM \"@DORBEFEN_OMOR\" T0 LEFT JOIN \"NNM1\" T1 ON T1.\"Series\" = T0.\"Series\" WHERE T0.\"DocEntry\" = @p0",
                docEntry);
            return rs;
        }

        /// <summary>
        /// The costed manufacturing order's material lines: items (@DORBEFEN_MOR3, type IT), co-products
        /// (MOR1, CP) and scrap (MOR4, SC), each with its planned and actual quantity, its planned cost,
        /// fixed and variable overhead (the line's unit costs U_ItemCost, U_FixedCost, U_VariableCost
        /// times its planned quantity) and their total, and its actual cost value (U_ActCost).
        /// No line field marks a substitute, so SubstituteUseFlag is N.
        /// </summary>
        public CTRecordset GetCostedMorMaterialCosts(string token, int docEntry)
        {
            string lines = string.Empty;
            string[][] tables = { new[] { "1", "IT", "@DORBEFEN_MOR3" }, new[] { "2", "CP", "@DORBEFEN_MOR1" }, new[] { "3", "SC", "@DORBEFEN_MOR4" } };
            foreach (string[] table in tables)
            {
                lines += (lines.Length == 0 ? "" : " UNION ALL ") +
                    "SELECT " + table[0] + " AS \"Ord\", '" + table[1] + "' AS \"MORXTbl_ItemType\", \"DocEntry\", \"U_LineNum\", \"U_Sequence\", \"U_ItemCode\", \"U_Description\", " +
                    "COALESCE(\"U_PlannedQty\", 0) AS \"Qty\", COALESCE(\"U_ActualQty\", 0) AS \"ActQty\", COALESCE(\"U_ItemCost\", 0) AS \"Cost\", " +
                    "COALESCE(\"U_FixedCost\", 0) AS \"Fix\", COALESCE(\"U_VariableCost\", 0) AS \"Var\", COALESCE(\"U_ActCost\", 0) AS \"ActCost\" " +
                    "FROM \"" + table[2] + "\" WHERE \"DocEntry\" = @p0";
            }
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(
                "SELECT T0.\"DocEntry\" AS \"MORDocEntry\", T0.\"DocNum\" AS \"MORDocNum\", L.\"MORXTbl_ItemType\", L.\"U_LineNum\" AS \"MORXU_LineNum\", " +
                "'N' AS \"SubstituteUseFlag\", L.\"U_Sequence\" AS \"Sequence\", L.\"U_ItemCode\" AS \"ItemCode\", L.\"U_Description\" AS \"ItemName\", " +
                "L.\"Qty\" AS \"PlannedQuantity\", L.\"ActQty\" AS \"ActualQuantity\", L.\"Qty\" * L.\"Cost\" AS \"PlannedCost\", L.\"ActCost\" AS \"ActualCost\", " +
                "L.\"Qty\" * L.\"Fix\" AS \"PlannedFixedOHCost\", L.\"Qty\" * L.\"Var\" AS \"PlannedVariableOHCost\", " +
                "L.\"Qty\" * (L.\"Cost\" + L.\"Fix\" + L.\"Var\") AS \"PlannedCostTotal\" " +
                "FROM \"@DORBEFEN_OMOR\" T0 INNER JOIN (" + lines + ") L ON L.\"DocEntry\" = T0.\"DocEntry\" " +
                "ORDER BY L.\"Ord\", L.\"U_Sequence\", L.\"U_LineNum\"",
                docEntry);
            return rs;
        }

        /// <summary>
        /// The costed manufacturing order's resource lines (@DORBEFEN_MOR16), four rows each in the order
        /// queue (QT), setup (ST), run (RT), stock (TT) as ResourceTimeType, with the line's operation
        /// (MOR12 by U_RtgOprCode: its sequence and status NS/ST as NotStarted/Started), operation and
        /// resource names, the planned time (U_QueueTotal, U_SetupTotal, U_RunTotal, U_StockTotal seconds)
        /// and the actual time (the seconds the operation time recordings book on the line, @DORBEFEN_OTR1
        /// by U_BaseEntry, U_BaseLineNum and time type Q/S/R/L), each also as h:mm:ss, and their costs: the
        /// hours times the resource's hour rate, fixed and variable overhead of that time type in the
        /// resource costing of the cost category (@DORBEFEN_ORCT, @DORBEFEN_RCT1), as the costed bill of
        /// materials reads them.
        /// </summary>
        public CTRecordset GetCostedMorResourceCosts(string token, int docEntry, string costCategory = "000")
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(
                "SELECT R.*, " + HoursMinutesSeconds("PlannedTime") + " AS \"PlannedTimeHHMMSS\", " + HoursMinutesSeconds("ActualTime") + " AS \"ActualTimeHHMMSS\", " +
                "R.\"PlannedTime\" / 3600.0 * R.\"HourRate\" AS \"PlannedResourceCost\", R.\"PlannedTime\" / 3600.0 * R.\"FixOH\" AS \"PlannedResourceFixedOHCost\", " +
                "R.\"PlannedTime\" / 3600.0 * R.\"VarOH\" AS \"PlannedResourceVariableOHCost\", " +
                "R.\"ActualTime\" / 3600.0 * R.\"HourRate\" AS \"ActualResourceCost\", R.\"ActualTime\" / 3600.0 * R.\"FixOH\" AS \"ActualResourceFixedOHCost\", " +
                "R.\"ActualTime\" / 3600.0 * R.\"VarOH\" AS \"ActualResourceVariableOHCost\" FROM (" +
                "SELECT T0.\"DocEntry\" AS \"MORDocEntry\", T0.\"U_Active\" AS \"MOR16U_Active\", T0.\"U_BaseRscLine\" AS \"MOR16U_BaseRscLine\", " +
                "T0.\"U_LineNum\" AS \"MOR16U_LineNum\", CAST(COALESCE(T1.\"U_OprSequence\", 0) AS INTEGER) AS \"Sequence\", T0.\"U_OprCode\" AS \"OperationCode\", " +
                "COALESCE(T2.\"U_OprName\", '') AS \"OPRU_OprName\", " +
                "CASE T1.\"U_Status\" WHEN 'NS' THEN 'NotStarted' WHEN 'ST' THEN 'Started' ELSE COALESCE(T1.\"U_Status\", '') END AS \"Status\", " +
                "T0.\"U_RscCode\" AS \"ResourceCode\", COALESCE(T3.\"U_RscName\", '') AS \"RSCU_RscName\", TT.\"Ord\", TT.\"Tp\" AS \"ResourceTimeType\", " +
                "CAST(COALESCE(CASE TT.\"Tp\" WHEN 'QT' THEN T0.\"U_QueueTotal\" WHEN 'ST' THEN T0.\"U_SetupTotal\" WHEN 'RT' THEN T0.\"U_RunTotal\" ELSE T0.\"U_StockTotal\" END, 0) AS INTEGER) AS \"PlannedTime\", " +
                "CAST(COALESCE((SELECT SUM(A.\"U_WorkingHours\") FROM \"@DORBEFEN_OTR1\" A WHERE A.\"U_BaseEntry\" = T0.\"DocEntry\" AND A.\"U_BaseLineNum\" = T0.\"U_LineNum\" AND A.\"U_TimeType\" = TT.\"Rec\"), 0) AS INTEGER) AS \"ActualTime\", " +
                "COALESCE(C1.\"U_HourRate\", 0) AS \"HourRate\", COALESCE(C1.\"U_FixOH\", 0) AS \"FixOH\", COALESCE(C1.\"U_VarOH\", 0) AS \"VarOH\" " +
                "FROM \"@DORBEFEN_MOR16\" T0 " +
                "CROSS JOIN (SELECT 1 AS \"Ord\", 'QT' AS \"Tp\", 'Q' AS \"Rec\" FROM DUMMY UNION ALL SELECT 2, 'ST', 'S' FROM DUMMY " +
                "UNION ALL SELECT 3, 'RT', 'R' FROM DUMMY UNION ALL SELECT 4, 'TT', 'L' FROM DUMMY) TT " +
                "LEFT JOIN \"@DORBEFEN_MOR12\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" AND T1.\"U_RtgOprCode\" = T0.\"U_RtgOprCode\" " +
                "LEFT JOIN \"@DORBEFEN_OOPR\" T2 ON T2.\"U_OprCode\" = T0.\"U_OprCode\" " +
                "LEFT JOIN \"@DORBEFEN_ORSC\" T3 ON T3.\"U_RscCode\" = T0.\"U_RscCode\" " +
                "LEFT JOIN \"@DORBEFEN_ORCT\" C0 ON C0.\"U_RscCode\" = T0.\"U_RscCode\" AND C0.\"U_CostCategoryCode\" = @p1 " +
                "LEFT JOIN \"@DORBEFEN_RCT1\" C1 ON C1.\"Code\" = C0.\"Code\" AND C1.\"U_CostType\" = TT.\"Tp\" " +
                "WHERE T0.\"DocEntry\" = @p0) R ORDER BY R.\"Sequence\", R.\"MOR16U_LineNum\", R.\"Ord\"",
                docEntry, costCategory);
            return rs;
        }

        /// <summary>Seconds (a column of R) as h:mm:ss.</summary>
        private static string HoursMinutesSeconds(string column)
        {
            string seconds = "R.\"" + column + "\"";
            return "TO_NVARCHAR(CAST(FLOOR(" + seconds + " / 3600) AS INTEGER)) || ':' || LPAD(TO_NVARCHAR(MOD(CAST(FLOOR(" + seconds + " / 60) AS INTEGER), 60)), 2, '0') || ':' || LPAD(TO_NVARCHAR(MOD(" + seconds + ", 60)), 2, '0')";
        }
    }
}
