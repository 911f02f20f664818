// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: look-ups
// of the client's item, warehouse and company settings (item master data, warehouses, bins), and the
// rounding of quantities to the company's quantity decimals.

using System;
using CylaLia.Core.DI.Database;
using System.Globalization;
using System.Collections.Generic;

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

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// An item's price in a price list (ITM1) and its inventory unit of measure (OITM), read with their values as parameters.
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

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// settings the manufacturing order's operation binding reads (automatic ratios, quantity decimals),
// and the stock and warehouse look-ups of its component transfers (on hand, default and branch warehouses).
namespace CylaLia.Core.DI.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>Whether the configuration says to calculate the ratios of bound components automatically.</summary>
        public static bool CanAutoCalcRatio(string token = "")
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_CONFIG", "U_AutoCalcRatio", "Code", "1") == "Y";
        }

        /// <summary>The company's number of decimals for quantities.</summary>
        public static int GetQuantity_Precision(string token = "")
        {
            return QueryManager.ExecuteSimpleQuery<int>(token, "OADM", "QtyDec");
        }

        /// <summary>The item's stock in the warehouse (OITW.OnHand; 0 when the item has no line there).</summary>
        public static double GetItemOnHand(string token, string itemCode, string whsCode)
        {
            return QueryManager.ExecuteSimpleQuery<double?>(token, "OITW", "OnHand", new[] { "ItemCode", "WhsCode" }, new object[] { itemCode, whsCode }) ?? 0;
        }

        /// <summary>The company's default warehouse (OADM.DfltWhs).</summary>
        public static string GetDefaultItemWarehouse(string token)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "OADM", "DfltWhs") ?? string.Empty;
        }

        /// <summary>The default warehouse of the branch (OBPL.DflWhs).</summary>
        public static string GetDefaultItemWarehouseForBranch(string token, int branch)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "OBPL", "DflWhs", "BPLId", branch) ?? string.Empty;
        }

        /// <summary>The branch the warehouse belongs to (OWHS.BPLid; -1 when none).</summary>
        public static int GetBranchCode(string token, string whsCode)
        {
            return QueryManager.ExecuteSimpleQuery<int?>(token, "OWHS", "BPLid", "WhsCode", whsCode) ?? -1;
        }

        /// <summary>Whether the company works with branches (the orderless production screens ask without a token).</summary>
        public static bool BrancheEnabled()
        {
            return BrancheEnabled(string.Empty);
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// default bin location of an item in a warehouse, and a bin location's code.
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

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// purchase box quantity the batch generator's menu handler counts a receipt line's quantity in.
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

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: whether an
// item is kept in stock, as the order recommendation's co-product production orders check it.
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

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// name of the branch a warehouse belongs to, as the pick order screen shows it for a line's warehouse.
namespace CylaLia.Core.DI.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>The name of the warehouse's branch (OBPL of OWHS.BPLid); empty when it has none.</summary>
        public static string GetBranchName(string token, string whsCode)
        {
            int branch = GetBranchCode(token, whsCode);
            return branch < 0 ? string.Empty : QueryManager.ExecuteSimpleQuery<string>(token, "OBPL", "BPLName", "BPLId", branch) ?? string.Empty;
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// bin locations of an item in a warehouse, as the client records them per bin (OIBQ).
namespace CylaLia.Core.DI.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>
        /// The AbsEntry of the bin the item last went into in the warehouse (its newest bin
        /// quantity record); 0 when it never lay in a bin there.
        /// </summary>
        public static int GetItemLastBinLocation(string token, string itemCode, string whsCode)
        {
            var bins = GetItemBins(token, itemCode, whsCode, false, "\"AbsEntry\" DESC");
            return bins.Count == 0 ? 0 : bins[0];
        }

        /// <summary>The bins holding the item in the warehouse now, the fullest first.</summary>
        public static List<int> GetItemCurrentBinLocation(string token, string itemCode, string whsCode)
        {
            return GetItemBins(token, itemCode, whsCode, true, "\"OnHandQty\" DESC, \"BinAbs\"");
        }

        /// <summary>
        /// The bins holding the item in the warehouse now or before (empty now), the fullest first.
        /// </summary>
        public static List<int> GetItemCurrentAndHistoricalBinLocation(string token, string itemCode, string whsCode)
        {
            return GetItemBins(token, itemCode, whsCode, false, "\"OnHandQty\" DESC, \"BinAbs\"");
        }

        private static List<int> GetItemBins(string token, string itemCode, string whsCode, bool onHandOnly, string order)
        {
            var bins = new List<int>();
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"BinAbs\" FROM \"OIBQ\" WHERE \"ItemCode\" = @p0 AND \"WhsCode\" = @p1"
                    + (onHandOnly ? " AND \"OnHandQty\" > 0" : "") + " ORDER BY " + order, itemCode, whsCode);
                while (!rs.EoF)
                {
                    int bin = Convert.ToInt32(rs.Fields.Item(0).Value);
                    if (!bins.Contains(bin))
                        bins.Add(bin);
                    rs.MoveNext();
                }
            }
            return bins;
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// item's stock over all warehouses and committed in one, and its lead time (the materials shortage screen).
namespace CylaLia.Core.DI.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>The item's stock over all warehouses (OITM.OnHand).</summary>
        public static double GetItemOnHandAll(string token, string itemCode)
        {
            return QueryManager.ExecuteSimpleQuery<double?>(token, "OITM", "OnHand", "ItemCode", itemCode) ?? 0;
        }

        /// <summary>The item's quantity committed over all warehouses (OITM.IsCommited).</summary>
        public static double GetItemCommitedAll(string token, string itemCode)
        {
            return QueryManager.ExecuteSimpleQuery<double?>(token, "OITM", "IsCommited", "ItemCode", itemCode) ?? 0;
        }

        /// <summary>The item's quantity committed in the warehouse (OITW.IsCommited; 0 when the item has no line there).</summary>
        public static double GetItemCommitedWhs(string token, string itemCode, string whsCode)
        {
            return QueryManager.ExecuteSimpleQuery<double?>(token, "OITW", "IsCommited", new[] { "ItemCode", "WhsCode" }, new object[] { itemCode, whsCode }) ?? 0;
        }

        /// <summary>The item's lead time in days (OITM.LeadTime; 0 when not set).</summary>
        public static int GetItemLeadTime(string token, string itemCode)
        {
            return QueryManager.ExecuteSimpleQuery<int?>(token, "OITM", "LeadTime", "ItemCode", itemCode) ?? 0;
        }
    }
}
