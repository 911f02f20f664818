// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// item's stock over all warehouses and committed in one, and its lead time (the materials shortage screen).
using CylaLia.Core.DI.Database;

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
