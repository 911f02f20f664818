using CylaLia.Core.DI.Database;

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
