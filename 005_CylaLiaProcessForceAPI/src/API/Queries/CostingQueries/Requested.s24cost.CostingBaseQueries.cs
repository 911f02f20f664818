using CylaLia.Core.DI.Database;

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
