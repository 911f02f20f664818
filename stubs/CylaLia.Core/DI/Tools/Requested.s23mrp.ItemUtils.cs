// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: whether an
// item is kept in stock, as the order recommendation's co-product production orders check it.
using CylaLia.Core.DI.Database;

namespace CylaLia.Core.DI.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>Whether the item is an inventory item (OITM.InvntItem = 'Y').</summary>
        public static bool GetItemStockType(string token, string itemCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "OITM", "InvntItem", "ItemCode", itemCode) == "Y";
        }
    }
}
