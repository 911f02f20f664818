// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// purchase box quantity the batch generator's menu handler counts a receipt line's quantity in.
using CylaLia.Core.DI.Database;

namespace CylaLia.Core.DI.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>The item's number of inventory units in a purchasing unit (OITM.NumInBuy, read as the quantity splitter reads it).</summary>
        public static double GetPurchaseBoxQty(string token, string itemCode)
        {
            return QueryManager.ExecuteSimpleQuery<double>(token, "OITM", "NumInBuy", "ItemCode", itemCode);
        }
    }
}
