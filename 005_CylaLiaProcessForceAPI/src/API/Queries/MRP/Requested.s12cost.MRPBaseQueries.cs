using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.MRP
{
    public partial class MRPBaseQueries
    {
        /// <summary>
        /// The unit price of making the item revision in the warehouse, as the order recommendation
        /// transfer prices a manufacturing row: the rolled total (U_TCTotal) of its costed bill of
        /// materials in the cost category "000" (DORBEFEN_ITC5 of its item costing DORBEFEN_OITC).
        /// </summary>
        public CTRecordset GetProductionOrderUnitPrice(string token, string itemCode, string revisionCode, string whsCode)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(
                "SELECT T0.\"U_TCTotal\" FROM \"@DORBEFEN_ITC5\" T0 JOIN \"@DORBEFEN_OITC\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                "WHERE T1.\"U_ItemCode\" = @p0 AND T1.\"U_RevCode\" = @p1 AND T1.\"U_CostCategoryCode\" = @p2 AND T0.\"U_WhsCode\" = @p3",
                itemCode, revisionCode, "000", whsCode);
            return rs;
        }
    }
}
