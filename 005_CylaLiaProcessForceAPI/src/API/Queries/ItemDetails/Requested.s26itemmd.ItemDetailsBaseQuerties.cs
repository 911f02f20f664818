using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.ItemDetails
{
    public partial class ItemDetailsBaseQuerties
    {
        /// <summary>
        /// The bills of materials (Code) that use the item: as the bill's item or in its items (BOM1),
        /// co-products (BOM3), scrap (BOM4) or phantoms (BOM5) lines, each bill once.
        /// </summary>
        public CTRecordset GetListOfBillOfMaterialsWhereItemIsUsed(string token, string itemCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT T0.\"Code\" FROM \"@DORBEFEN_OBOM\" T0 WHERE T0.\"U_ItemCode\" = @p0 " +
                "OR T0.\"Code\" IN (SELECT \"Code\" FROM \"@DORBEFEN_BOM1\" WHERE \"U_ItemCode\" = @p0 " +
                "UNION SELECT \"Code\" FROM \"@DORBEFEN_BOM3\" WHERE \"U_ItemCode\" = @p0 " +
                "UNION SELECT \"Code\" FROM \"@DORBEFEN_BOM4\" WHERE \"U_ItemCode\" = @p0 " +
                "UNION SELECT \"Code\" FROM \"@DORBEFEN_BOM5\" WHERE \"U_ItemCode\" = @p0) ORDER BY T0.\"Code\"",
                itemCode);
            return rs;
        }

        /// <summary>
        /// One row (the item's item details Code) when the item takes its costing from its item group
        /// (U_InhCstTpFromItmGrp "Y") and its item details' costing (default cost type, cost price list,
        /// price mode) is no longer its group's (OITB): the item was moved to another group. No row
        /// otherwise.
        /// </summary>
        public CTRecordset DetectItemGroupChange(string token, string itemCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT T0.\"Code\" FROM \"@DORBEFEN_OIDT\" T0 INNER JOIN \"OITM\" T1 ON T1.\"ItemCode\" = T0.\"U_ItemCode\" " +
                "INNER JOIN \"OITB\" T2 ON T2.\"ItmsGrpCod\" = T1.\"ItmsGrpCod\" WHERE T0.\"U_ItemCode\" = @p0 AND T0.\"U_InhCstTpFromItmGrp\" = 'Y' " +
                "AND (COALESCE(T0.\"U_DfltCostType\", '') <> COALESCE(T2.\"U_DfltCostType\", '') " +
                "OR COALESCE(CAST(T0.\"U_DfltCostPriceList\" AS VARCHAR(20)), '') <> COALESCE(CAST(T2.\"U_DfltCostPriceList\" AS VARCHAR(20)), '') " +
                "OR COALESCE(T0.\"U_DfltPrMod\", '') <> COALESCE(T2.\"U_DfltPrMod\", ''))",
                itemCode);
            return rs;
        }
    }
}
