// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// An item's price in a price list (ITM1) and its inventory unit of measure (OITM), read with their values as parameters.
using System;
using System.Globalization;
using CylaLia.Core.DI.Database;

namespace CylaLia.Core.DI.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>The item's price in the price list (its number as text); 0 when the item has none there.</summary>
        public static double GetPriceFormPriceList(string token, string itemCode, string priceListId)
        {
            object price = QueryManager.ExecuteSimpleQuery<object>(token, "ITM1", "Price",
                new[] { "ItemCode", "PriceList" }, new object[] { itemCode, Convert.ToInt32(priceListId, CultureInfo.InvariantCulture) });
            return price == null || price is DBNull ? 0.0 : Convert.ToDouble(price, CultureInfo.InvariantCulture);
        }

        /// <summary>The item's inventory unit of measure (OITM InvntryUom); empty when there is no such item.</summary>
        public static string GetItemUnitOfMesure(string token, string itemCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "OITM", "InvntryUom", "ItemCode", itemCode) ?? string.Empty;
        }
    }
}
