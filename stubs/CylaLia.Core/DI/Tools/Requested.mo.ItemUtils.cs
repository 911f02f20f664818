// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// settings the manufacturing order's operation binding reads (automatic ratios, quantity decimals),
// and the stock and warehouse look-ups of its component transfers (on hand, default and branch warehouses).
using CylaLia.Core.DI.Database;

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
