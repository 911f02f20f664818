// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: what an
// item's issues are chosen by first (OITM.IssuePriBy), which the pick order's batch and bin steps test.
using CylaLia.Core.DI.Database;
using SAPbobsCOM;

namespace CylaLia.Core.DI.Tools
{
    public static partial class ItemUtils
    {
        public static IssuePrimarilyByEnum GetIssuePrimaryByForItem(string token, string itemCode)
        {
            return (IssuePrimarilyByEnum)(QueryManager.ExecuteSimpleQuery<int?>(token, "OITM", "IssuePriBy", "ItemCode", itemCode) ?? 0);
        }
    }
}
