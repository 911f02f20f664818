using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.PlanningCostingDetails
{
    /// <summary>
    /// Look-ups of the manufacturing order's planning and costing details screen: the rolled costs of
    /// the item costing (@DORBEFEN_OITC with its rolled cost lines @DORBEFEN_ITC5) of the company's
    /// cost category "000", an item revision's bill of materials and a series' name.
    /// </summary>
    public class PlanningCostingDetailsQueries
    {
        private const string RolledCosts =
            "SELECT T0.\"U_CAMaterial\", T0.\"U_TCMaterial\" FROM \"@DORBEFEN_ITC5\" T0 " +
            "INNER JOIN \"@DORBEFEN_OITC\" T1 ON T0.\"Code\" = T1.\"Code\" " +
            "WHERE T1.\"U_ItemCode\" = @p0 AND T1.\"U_RevCode\" = @p1 AND T0.\"U_WhsCode\" = @p2 AND T1.\"U_CostCategoryCode\" = '000'";

        /// <summary>The rolled cost lines (U_CAMaterial) of the item revision's costing in the warehouse.</summary>
        public CTRecordset GetCaTotalCosts(string token, string itemCode, string revision, string whsCode)
        {
            return Query(token, RolledCosts, itemCode, revision ?? string.Empty, whsCode);
        }

        /// <summary>The rolled cost lines (U_TCMaterial) of the item revision's costing in the warehouse.</summary>
        public CTRecordset GetItemCost(string token, string itemCode, string whsCode, string revision)
        {
            return Query(token, RolledCosts, itemCode, revision ?? string.Empty, whsCode);
        }

        /// <summary>The name (SeriesName) of the document series.</summary>
        public CTRecordset GetSeriesName(string token, int series)
        {
            return Query(token, "SELECT \"SeriesName\" FROM \"NNM1\" WHERE \"Series\" = @p0", series);
        }

        /// <summary>The bill of materials of the item revision; a record when the item is made (a semi-finished good).</summary>
        public CTRecordset IsSemiGood(string token, string itemCode, string revision)
        {
            return Query(token, "SELECT \"Code\" FROM \"@DORBEFEN_OBOM\" WHERE \"U_ItemCode\" = @p0 AND \"U_Revision\" = @p1", itemCode, revision ?? string.Empty);
        }

        private static CTRecordset Query(string token, string sql, params object[] values)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(sql, values);
            return rs;
        }
    }
}
