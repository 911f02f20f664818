using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>The key (Code) of the item revision's item costing in the cost category; empty when it has none.</summary>
        public static string GetItemCostingCode(string token, string itemCode, string revisionCode, string costCategoryCode)
        {
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery("SELECT \"Code\" FROM \"@DORBEFEN_OITC\" WHERE \"U_ItemCode\" = @p0 AND \"U_RevCode\" = @p1 AND \"U_CostCategoryCode\" = @p2 ORDER BY \"Code\"",
                    itemCode, revisionCode ?? string.Empty, costCategoryCode);
                return rs.RecordCount == 0 ? string.Empty : System.Convert.ToString(rs.Fields.Item(0).Value);
            }
        }

        public static partial class Technology
        {
            /// <summary>The item and revision of the bill of materials' header; empty when there is no such bill.</summary>
            public static void GetBomHeaderItemInfo(string token, string billOfMaterialsCode, out string itemCode, out string revisionCode)
            {
                itemCode = string.Empty;
                revisionCode = string.Empty;
                using (CTRecordset rs = QueryManager.CreateRecordset(token))
                {
                    rs.DoQuery("SELECT \"U_ItemCode\", \"U_Revision\" FROM \"@DORBEFEN_OBOM\" WHERE \"Code\" = @p0", billOfMaterialsCode);
                    if (rs.RecordCount > 0)
                    {
                        itemCode = System.Convert.ToString(rs.Fields.Item(0).Value);
                        revisionCode = System.Convert.ToString(rs.Fields.Item(1).Value);
                    }
                }
            }
        }
    }
}
