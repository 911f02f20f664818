// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: how an
// item is issued first.
using CylaLia.Core.DI.Database;
using SAPbobsCOM;

namespace CylaLia.Core.DI.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>The item's "issue primarily by" (OITM.IssuePriBy): serial and batch numbers or bin locations.</summary>
        public static IssuePrimarilyByEnum GetIssuePrimaryByForItem(string token, string itemCode)
        {
            return (IssuePrimarilyByEnum)(QueryManager.ExecuteSimpleQuery<int?>(token, "OITM", "IssuePriBy", "ItemCode", itemCode) ?? 0);
        }
    }
}
