// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: how an
// item's issues are chosen first (its IssuePriBy), as the pick order's batch selector picks its grid.

using CylaLia.Core.DI.Database;
using SAPbobsCOM;

namespace CylaLia.Core.DI.Tools
{
    public static partial class ItemUtils
    {
        public static IssuePrimarilyByEnum GetIssuePrimaryByForItem(string token, string itemCode)
        {
            int? issuePrimarilyBy = QueryManager.ExecuteSimpleQuery<int?>(token, "OITM", "IssuePriBy", "ItemCode", itemCode);
            return issuePrimarilyBy == 1 ? IssuePrimarilyByEnum.ipbBinLocations : IssuePrimarilyByEnum.ipbSerialAndBatchNumbers;
        }
    }
}
