using System;
using System.Globalization;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.Costing
{
    public static partial class CostingTools
    {
        /// <summary>The item's cost as the item master keeps it: its warehouse's average price (OITW) when a
        /// warehouse is given, else the item's (OITM); 0 when there is none.</summary>
        public static double GetCostingPrice(string token, string itemCode, string warehouse)
        {
            object price = string.IsNullOrEmpty(warehouse)
                ? QueryManager.ExecuteSimpleQuery<object>(token, "OITM", "AvgPrice", "ItemCode", itemCode)
                : QueryManager.ExecuteSimpleQuery<object>(token, "OITW", "AvgPrice", new[] { "ItemCode", "WhsCode" }, new object[] { itemCode, warehouse });
            return price == null || price is DBNull ? 0.0 : Convert.ToDouble(price, CultureInfo.InvariantCulture);
        }
    }
}
