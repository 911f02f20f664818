// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: look-ups
// of the client's item, warehouse and company settings (item master data, warehouses, bins), and the
// rounding of quantities to the company's quantity decimals.
using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.Core.DI.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>How the item is managed: "S" by serial numbers, "B" by batches, "N" neither.</summary>
        public static string GetItemManageType(string token, string itemCode)
        {
            if (QueryManager.ExecuteSimpleQuery<string>(token, "OITM", "ManSerNum", "ItemCode", itemCode) == "Y")
                return "S";
            if (QueryManager.ExecuteSimpleQuery<string>(token, "OITM", "ManBtchNum", "ItemCode", itemCode) == "Y")
                return "B";
            return "N";
        }

        public static string GetItemName(string token, string itemCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "OITM", "ItemName", "ItemCode", itemCode) ?? string.Empty;
        }

        public static bool IsPahntomItem(string token, string itemCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "OITM", "Phantom", "ItemCode", itemCode) == "Y";
        }

        /// <summary>The item's default warehouse.</summary>
        public static string GetDefaultWarehouseForItem(string token, string itemCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "OITM", "DfltWH", "ItemCode", itemCode) ?? string.Empty;
        }

        /// <summary>Whether the warehouse manages bin locations.</summary>
        public static bool CkeckBinEbabledWarehouse(string token, string whsCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "OWHS", "BinActivat", "WhsCode", whsCode) == "Y";
        }

        /// <summary>Whether the warehouse has a bin location with the code given.</summary>
        public static bool BinLocationExists(string token, string whsCode, string binCode)
        {
            return QueryManager.ExecuteSimpleQuery<int?>(token, "OBIN", "AbsEntry", new[] { "WhsCode", "BinCode" }, new object[] { whsCode, binCode }) != null;
        }

        /// <summary>Whether the company works with branches.</summary>
        public static bool BrancheEnabled(string token)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "OADM", "MltpBrnchs") == "Y";
        }

        /// <summary>The smallest quantity the company's quantity decimals can hold (0.01 with two decimals).</summary>
        public static decimal GetMinQuantityValue(string token = "")
        {
            int decimals = QueryManager.ExecuteSimpleQuery<int>(token, "OADM", "QtyDec");
            decimal step = 1m;
            for (int i = 0; i < decimals; i++)
                step /= 10m;
            return step;
        }

        /// <summary>The value cut down (towards minus infinity) to the number of decimals given.</summary>
        public static decimal FloorValueToPrecision(decimal value, int precision)
        {
            decimal factor = 1m;
            for (int i = 0; i < precision; i++)
                factor *= 10m;
            return Math.Floor(value * factor) / factor;
        }

        /// <summary>A value read from the database as a double (0 when empty).</summary>
        public static double GetDoublePrcesision(object value)
        {
            if (value == null || value is DBNull || (value is string s && s.Trim().Length == 0))
                return 0d;
            return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
