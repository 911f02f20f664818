// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// default bin location of an item in a warehouse, and a bin location's code.
using CylaLia.Core.DI.Database;

namespace CylaLia.Core.DI.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>
        /// The AbsEntry of the item's default bin location in the warehouse (its own, else the
        /// warehouse's); 0 when there is none.
        /// </summary>
        public static int GetDefaultItemBinLocationForWarehouse(string token, string whsCode, string itemCode)
        {
            int? itemBin = QueryManager.ExecuteSimpleQuery<int?>(token, "OITW", "DftBinAbs", new[] { "ItemCode", "WhsCode" }, new object[] { itemCode, whsCode });
            if (itemBin.HasValue && itemBin.Value > 0)
                return itemBin.Value;
            return QueryManager.ExecuteSimpleQuery<int?>(token, "OWHS", "DftBinAbs", "WhsCode", whsCode) ?? 0;
        }

        /// <summary>The code of the bin location with the AbsEntry given.</summary>
        public static string GetBinCode(string token, int absEntry)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "OBIN", "BinCode", "AbsEntry", absEntry) ?? string.Empty;
        }
    }
}
