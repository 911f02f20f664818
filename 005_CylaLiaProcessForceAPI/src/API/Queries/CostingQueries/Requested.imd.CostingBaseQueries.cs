using CylaLia.Core.DI.Database;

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
