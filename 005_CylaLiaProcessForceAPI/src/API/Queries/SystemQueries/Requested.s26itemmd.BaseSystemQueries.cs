using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.SystemQueries
{
    public partial class BaseSystemQueries
    {
        /// <summary>
        /// Brings the item's costing lines (@DORBEFEN_ITC1 of its item costings) in step with their item
        /// cost, by the costing line's own rule (ItemCostingCostingDetails.Recalculate): each percentage
        /// overhead cost is that percentage of the item cost, each overhead subtotal is its own value, its
        /// other value and its percentage cost, and the total the item cost and both subtotals.
        /// </summary>
        public CTRecordset UpdateItemCostingDetailsFixedAndVariableValues(string token, string itemCode)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("UPDATE \"@DORBEFEN_ITC1\" SET " +
                "\"U_FixOHPrctCost\" = COALESCE(\"U_ItemCost\", 0) * COALESCE(\"U_FixOHPrct\", 0) / 100, " +
                "\"U_VarOHPrctCost\" = COALESCE(\"U_ItemCost\", 0) * COALESCE(\"U_VarOHPrct\", 0) / 100, " +
                "\"U_FixOHSubTotal\" = COALESCE(\"U_FixOH\", 0) + COALESCE(\"U_FixOHOther\", 0) + COALESCE(\"U_ItemCost\", 0) * COALESCE(\"U_FixOHPrct\", 0) / 100, " +
                "\"U_VarOHSubTotal\" = COALESCE(\"U_VarOH\", 0) + COALESCE(\"U_VarOHOther\", 0) + COALESCE(\"U_ItemCost\", 0) * COALESCE(\"U_VarOHPrct\", 0) / 100, " +
                "\"U_Total\" = COALESCE(\"U_ItemCost\", 0) + COALESCE(\"U_FixOH\", 0) + COALESCE(\"U_FixOHOther\", 0) + COALESCE(\"U_ItemCost\", 0) * COALESCE(\"U_FixOHPrct\", 0) / 100 " +
                "+ COALESCE(\"U_VarOH\", 0) + COALESCE(\"U_VarOHOther\", 0) + COALESCE(\"U_ItemCost\", 0) * COALESCE(\"U_VarOHPrct\", 0) / 100 " +
                "WHERE \"Code\" IN (SELECT \"Code\" FROM \"@DORBEFEN_OITC\" WHERE \"U_ItemCode\" = @p0)", itemCode);
            return rs;
        }

        /// <summary>
        /// Brings the item's rolled costs (@DORBEFEN_ITC5 of its item costings, kept as text) in step
        /// with their levels, by the roll-up's rule (RollUpPerformer): the total fixed and variable
        /// overhead are those of this level, the lower level and the co-product adjustment, and the total
        /// cost the sum of the total material, resources, fixed and variable overhead.
        /// </summary>
        public CTRecordset UpdateItemRolledCostsFixedAndVariableValues(string token, string itemCode)
        {
            string fixOH = Number("ATLFixOH") + " + " + Number("LLFixOH") + " + " + Number("CAFixOH");
            string varOH = Number("ATLVarOH") + " + " + Number("LLVarOH") + " + " + Number("CAVarOH");
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("UPDATE \"@DORBEFEN_ITC5\" SET " +
                "\"U_TCFixOH\" = CAST(" + fixOH + " AS VARCHAR(128)), " +
                "\"U_TCVarOH\" = CAST(" + varOH + " AS VARCHAR(128)), " +
                "\"U_TCTotal\" = CAST(" + Number("TCMaterial") + " + " + Number("TCResources") + " + " + fixOH + " + " + varOH + " AS VARCHAR(128)) " +
                "WHERE \"Code\" IN (SELECT \"Code\" FROM \"@DORBEFEN_OITC\" WHERE \"U_ItemCode\" = @p0)", itemCode);
            return rs;
        }

        private static string Number(string column)
        {
            return "CAST(COALESCE(NULLIF(\"U_" + column + "\", ''), '0') AS DECIMAL)";
        }
    }
}
