// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// name of the branch a warehouse belongs to, as the pick order screen shows it for a line's warehouse.
using CylaLia.Core.DI.Database;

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
