using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools.ItemUtils
{
    // Look-ups the production screens call (requested by the production area).
    public static partial class Technology
    {
        /// <summary>The name of the wordbook entry with the word code given.</summary>
        public static string GetWordName(string token, string wordCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OWRD", "U_WordName", "U_WordCode", wordCode);
        }

        public static string GetRoutingName(string token, string rtgCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_ORTG", "U_RtgName", "U_RtgCode", rtgCode);
        }

        public static string GetResourceGroupName(string token, string rscGrpCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_ORGR", "U_RscGrpName", "U_RscGrpCode", rscGrpCode);
        }

        /// <summary>The key (Code) of the resource property with the property code given.</summary>
        public static string GetResourcePropertyCode(string token, string prpCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OPRR", "Code", "U_RscPrpCode", prpCode);
        }

        /// <summary>The bills of materials of the item (their Code), one a record; none when it has none.</summary>
        public static CTRecordset GetBillOfMaterialCode(string token, string itemCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT T0.\"Code\" FROM \"@DORBEFEN_OBOM\" T0 WHERE T0.\"U_ItemCode\" = @p0 ORDER BY T0.\"Code\"", itemCode);
            return rs;
        }
    }
}

namespace CylaLia.ProcessForce.API.Tools.ItemUtils
{
    // Look-up the production screens call (requested by the production area).
    public static partial class ItemDetails
    {
        /// <summary>The key (Code) of the wordbook entry with the word code given.</summary>
        public static string GetWordCode(string token, string wordCode)
        {
            return CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OWRD", "Code", "U_WordCode", wordCode);
        }
    }
}
