using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.CostedBillOfMaterials
{
    /// <summary>
    /// Look-ups of the costed bill of materials screen over the item costings (@DORBEFEN_OITC) of a cost
    /// category: their rolled costs (@DORBEFEN_ITC5) and costing details (@DORBEFEN_ITC1) in a warehouse.
    /// The SQL is that of the screen's data manager (its query texts), with the values as parameters.
    /// </summary>
    public class CostedBillOfMaterialsQueries
    {
        /// <summary>The bill of materials (Code) of the item's default revision; none when it has none.</summary>
        public CTRecordset GetBomCodeForDefaultItemRevision(string token, string itemCode)
        {
            return Query(token, "SELECT T0.\"Code\" FROM \"@DORBEFEN_OBOM\" T0 JOIN \"@DORBEFEN_OIDT\" T1 ON T1.\"U_ItemCode\" = T0.\"U_ItemCode\" " +
                "JOIN \"@DORBEFEN_IDT1\" T2 ON T2.\"Code\" = T1.\"Code\" AND T2.\"U_Code\" = T0.\"U_Revision\" WHERE T0.\"U_ItemCode\" = @p0 AND T2.\"U_Default\" = 'Y' ORDER BY T0.\"Code\"", itemCode);
        }

        /// <summary>The rolled costs of the item revision's costing in the cost category.</summary>
        public CTRecordset GetBOMTotalCosts(string token, string itemCode, string revision, string whsCode, string costCategory)
        {
            return Query(token, "SELECT * FROM \"@DORBEFEN_ITC5\" T0 JOIN \"@DORBEFEN_OITC\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                "WHERE T1.\"U_ItemCode\" = @p0 AND T1.\"U_RevCode\" = @p1 AND T1.\"U_CostCategoryCode\" = @p2", itemCode, revision ?? string.Empty, costCategory);
        }

        /// <summary>The at-this-level costs (material, fixed and variable overheads) and the resources' total
        /// cost of the item's rolled costs in the cost category and warehouse.</summary>
        public CTRecordset GetItemCost(string token, string itemCode, string costCategory, string whsCode, string revision)
        {
            return Query(token, "SELECT T0.\"U_ATLFixOH\", T0.\"U_ATLVarOH\", T0.\"U_ATLMaterial\", T0.\"U_TCResources\" FROM \"@DORBEFEN_ITC5\" T0 " +
                "JOIN \"@DORBEFEN_OITC\" T1 ON T0.\"Code\" = T1.\"Code\" WHERE T1.\"U_ItemCode\" = @p0 AND T1.\"U_CostCategoryCode\" = @p1 AND T0.\"U_WhsCode\" = @p2",
                itemCode, costCategory, whsCode);
        }

        /// <summary>The item cost and fixed and variable overheads of the coproduct's costing details in the cost
        /// category and warehouse.</summary>
        public CTRecordset GetCoproductCost(string token, string itemCode, string revisionCode, string costCategory, string whsCode)
        {
            return Query(token, CostingDetailsCosts, itemCode, revisionCode ?? string.Empty, costCategory, whsCode);
        }

        /// <summary>The item cost and fixed and variable overheads of the scrap item's costing details in the cost
        /// category and warehouse.</summary>
        public CTRecordset GetScrapCost(string token, string itemCode, string revisionCode, string costCategory, string whsCode)
        {
            return Query(token, CostingDetailsCosts, itemCode, revisionCode ?? string.Empty, costCategory, whsCode);
        }

        /// <summary>The total costs (material, resources, fixed and variable overheads, total) of the semi-finished
        /// good's rolled costs in the cost category and warehouse.</summary>
        public CTRecordset GetSemiGoodCost(string token, string itemCode, string costCategory, string whsCode, string revision)
        {
            return Query(token, "SELECT T0.\"U_TCMaterial\", T0.\"U_TCResources\", T0.\"U_TCFixOH\", T0.\"U_TCVarOH\", T0.\"U_TCTotal\" FROM \"@DORBEFEN_ITC5\" T0 " +
                "JOIN \"@DORBEFEN_OITC\" T1 ON T0.\"Code\" = T1.\"Code\" WHERE T1.\"U_ItemCode\" = @p0 AND T1.\"U_RevCode\" = @p1 AND T1.\"U_CostCategoryCode\" = @p2 AND T0.\"U_WhsCode\" = @p3",
                itemCode, revision ?? string.Empty, costCategory, whsCode);
        }

        /// <summary>The overhead subtotals and total of the final product's costing details in the cost category
        /// and warehouse.</summary>
        public CTRecordset GetFinalProductCost(string token, string itemCode, string costCategory, string whsCode, string revision)
        {
            return Query(token, "SELECT T2.\"U_FixOHSubTotal\", T2.\"U_VarOHSubTotal\", T2.\"U_Total\" FROM \"@DORBEFEN_OITC\" T1 JOIN \"@DORBEFEN_ITC1\" T2 ON T2.\"Code\" = T1.\"Code\" " +
                "WHERE T1.\"U_ItemCode\" = @p0 AND T1.\"U_RevCode\" = @p1 AND T1.\"U_CostCategoryCode\" = @p2 AND T2.\"U_WhsCode\" = @p3",
                itemCode, revision ?? string.Empty, costCategory, whsCode);
        }

        private const string CostingDetailsCosts =
            "SELECT T2.\"U_ItemCost\", T2.\"U_FixOH\", T2.\"U_VarOH\" FROM \"@DORBEFEN_OITC\" T1 JOIN \"@DORBEFEN_ITC1\" T2 ON T2.\"Code\" = T1.\"Code\" " +
            "WHERE T1.\"U_ItemCode\" = @p0 AND T1.\"U_RevCode\" = @p1 AND T1.\"U_CostCategoryCode\" = @p2 AND T2.\"U_WhsCode\" = @p3";

        private static CTRecordset Query(string token, string sql, params object[] values)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(sql, values);
            return rs;
        }
    }
}
