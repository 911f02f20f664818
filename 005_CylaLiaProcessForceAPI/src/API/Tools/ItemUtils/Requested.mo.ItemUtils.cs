using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>True when the item (OITM) is no inventory item but a purchase item.</summary>
        public static bool IsNotStockAndPPurchaseItem(string token, string itemCode)
        {
            return !IsStockItem(token, itemCode)
                && QueryManager.ExecuteSimpleQuery<string>(token, "OITM", "PrchseItem", "ItemCode", itemCode) == "Y";
        }

        public static partial class Technology
        {
            /// <summary>The name of the operation input/output property with the property code given (@DORBEFEN_OIOP).</summary>
            public static string GetIOPropertyName(string token, string prpCode)
            {
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OIOP", "U_PrpName", "U_PrpCode", prpCode);
            }
        }
    }
}
