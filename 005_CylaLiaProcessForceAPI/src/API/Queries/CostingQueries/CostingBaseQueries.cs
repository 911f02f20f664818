using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.API.Queries.CostingQueries
{
    /// <summary>
    /// Queries of the costing screens over the cost categories and item costings.
    /// </summary>
    public partial class CostingBaseQueries
    {
        /// <summary>
        /// The active cost categories (@DORBEFEN_OCCT with U_Active "Y"), each as its cost category
        /// code (U_CostCode, e.g. "000") with its name, in the order of their codes.
        /// </summary>
        public List<CodeDescriptionContainer> GetActiveCostCategories(string token)
        {
            var categories = new List<CodeDescriptionContainer>();
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery("SELECT \"U_CostCode\", \"U_CostName\" FROM \"@DORBEFEN_OCCT\" WHERE \"U_Active\" = @p0 ORDER BY \"U_CostCode\"", "Y");
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    categories.Add(new CodeDescriptionContainer(rs.Fields.Item("U_CostCode").Value.ToString(), rs.Fields.Item("U_CostName").Value.ToString()));
                    rs.MoveNext();
                }
            }
            return categories;
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.CostingQueries
{
    public partial class CostingBaseQueries
    {
        /// <summary>
        /// One row, IsDifferent: the number of items of the item group whose item details take their
        /// costing from the group (U_InhCstTpFromItmGrp "Y") and hold another default cost type,
        /// cost price list or price mode than the group (OITB); 0 when none differs.
        /// </summary>
        public CTRecordset DetectChangesOnCostingProperties(string token, int groupCode)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(
                "SELECT COUNT(*) AS \"IsDifferent\" FROM \"OITB\" T0 " +
                "INNER JOIN \"OITM\" T1 ON T1.\"ItmsGrpCod\" = T0.\"ItmsGrpCod\" " +
                "INNER JOIN \"@DORBEFEN_OIDT\" T2 ON T2.\"U_ItemCode\" = T1.\"ItemCode\" " +
                "WHERE T0.\"ItmsGrpCod\" = @p0 AND T2.\"U_InhCstTpFromItmGrp\" = 'Y' " +
                "AND (COALESCE(T2.\"U_DfltCostType\", '') <> COALESCE(T0.\"U_DfltCostType\", '') " +
                "OR COALESCE(T2.\"U_DfltCostPriceList\", '') <> COALESCE(T0.\"U_DfltCostPriceList\", '') " +
                "OR COALESCE(T2.\"U_DfltPrMod\", '') <> COALESCE(T0.\"U_DfltPrMod\", ''))",
                groupCode);
            return rs;
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.CostingQueries
{
    public partial class CostingBaseQueries
    {
        /// <summary>
        /// The items of a cost roll-over with their revisions (item details @DORBEFEN_OIDT, revision
        /// lines @DORBEFEN_IDT1), one row per item revision in item and revision order: OITM_ItemCode,
        /// IDT1_RevCode, OITM_EvalSys (the item's valuation method), IDT1_Default. Items from fromItem to
        /// toItem (an empty bound is open), less the MRP dummy item; an item group of -1 and an empty
        /// properties condition (the item properties selector's condition over OITM) filter nothing.
        /// </summary>
        private CTRecordset GetRollOverItems(string token, string fromItem, string toItem, int itemGroup, string propertiesCondition, string dumbItem)
        {
            string sql =
                "SELECT T0.\"ItemCode\" AS \"OITM_ItemCode\", T2.\"U_Code\" AS \"IDT1_RevCode\", T0.\"EvalSystem\" AS \"OITM_EvalSys\", T2.\"U_Default\" AS \"IDT1_Default\" " +
                "FROM \"OITM\" T0 INNER JOIN \"@DORBEFEN_OIDT\" T1 ON T1.\"U_ItemCode\" = T0.\"ItemCode\" " +
                "INNER JOIN \"@DORBEFEN_IDT1\" T2 ON T2.\"Code\" = T1.\"Code\" " +
                "WHERE (@p0 = '' OR T0.\"ItemCode\" >= @p0) AND (@p1 = '' OR T0.\"ItemCode\" <= @p1) AND T0.\"ItemCode\" <> @p2 " +
                "AND (@p3 = -1 OR T0.\"ItmsGrpCod\" = @p3)";
            if (!string.IsNullOrEmpty(propertiesCondition))
            {
                sql += " AND T0.\"ItemCode\" IN (SELECT \"ItemCode\" FROM \"OITM\" WHERE (" + propertiesCondition + "))";
            }
            sql += " ORDER BY T0.\"ItemCode\", T2.\"U_Code\"";
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(sql, fromItem ?? string.Empty, toItem ?? string.Empty, dumbItem ?? string.Empty, itemGroup);
            return rs;
        }

        public CTRecordset GetRollOverItems(string token, string fromItem, string toItem, string dumbItem)
        {
            return GetRollOverItems(token, fromItem, toItem, -1, string.Empty, dumbItem);
        }

        public CTRecordset GetRollOverItemsMatchingGroup(string token, string fromItem, string toItem, int itemGroup, string dumbItem)
        {
            return GetRollOverItems(token, fromItem, toItem, itemGroup, string.Empty, dumbItem);
        }

        public CTRecordset GetRollOverItemsMatchingProperties(string token, string fromItem, string toItem, string propertiesCondition, string dumbItem)
        {
            return GetRollOverItems(token, fromItem, toItem, -1, propertiesCondition, dumbItem);
        }

        public CTRecordset GetRollOverItemsMatchingGroupAndProperties(string token, string fromItem, string toItem, int itemGroup, string propertiesCondition, string dumbItem)
        {
            return GetRollOverItems(token, fromItem, toItem, itemGroup, propertiesCondition, dumbItem);
        }
    }
}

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

namespace CylaLia.ProcessForce.API.Queries.CostingQueries
{
    public partial class CostingBaseQueries
    {
        /// <summary>The code of the item's bill of materials of its default revision; empty when there is none.</summary>
        public string GetBomWithDefaultRevisionCode(string token, string itemCode)
        {
            string revision = CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintainableItemTools.GetDefaultRevision(token, itemCode);
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT \"Code\" FROM \"@DORBEFEN_OBOM\" WHERE \"U_ItemCode\" = @p0 AND \"U_Revision\" = @p1", itemCode ?? string.Empty, revision ?? string.Empty);
            return rs.RecordCount == 0 ? string.Empty : (string)rs.Fields.Item("Code").Value;
        }

        /// <summary>The items of the list (quoted codes) with the code of their bill of materials (ItemCode, BomCode; empty when none).</summary>
        public CTRecordset GetRollUpAllowedItems(string token, string itemCodesList)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT T0.\"ItemCode\", COALESCE(T1.\"Code\", '') AS \"BomCode\" FROM \"OITM\" T0 LEFT JOIN \"@DORBEFEN_OBOM\" T1 ON T1.\"U_ItemCode\" = T0.\"ItemCode\" " +
                "WHERE T0.\"ItemCode\" IN (" + (string.IsNullOrEmpty(itemCodesList) ? "NULL" : itemCodesList) + ")");
            return rs;
        }

        /// <summary>The semi-finished goods of the bills of materials of the list (quoted codes): their components that have
        /// a bill of materials of the line's revision (ItemCode, BomCode).</summary>
        public CTRecordset GetRollUpAllowedSemiGoods(string token, string bomCodesList)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT DISTINCT T0.\"U_ItemCode\" AS \"ItemCode\", T1.\"Code\" AS \"BomCode\" FROM \"@DORBEFEN_BOM1\" T0 " +
                "INNER JOIN \"@DORBEFEN_OBOM\" T1 ON T1.\"U_ItemCode\" = T0.\"U_ItemCode\" AND T1.\"U_Revision\" = T0.\"U_Revision\" " +
                "WHERE T0.\"Code\" IN (" + (string.IsNullOrEmpty(bomCodesList) ? "NULL" : bomCodesList) + ")");
            return rs;
        }

        /// <summary>The routings (RoutingCode) of the bill of materials of the item's revision.</summary>
        public CTRecordset GetCostsComparisonRoutings(string itemCode, string revisionCode)
        {
            CTRecordset rs = QueryManager.CreateRecordset(string.Empty);
            rs.DoQuery("SELECT T1.\"U_RtgCode\" AS \"RoutingCode\" FROM \"@DORBEFEN_OBOM\" T0 INNER JOIN \"@DORBEFEN_BOM11\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                "WHERE T0.\"U_ItemCode\" = @p0 AND T0.\"U_Revision\" = @p1 ORDER BY T1.\"LineId\"", itemCode, revisionCode);
            return rs;
        }
    }
}
