using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools.MRP
{
    public static partial class MrpTools
    {
        /// <summary>Whether the company works with branches (OADM MltpBrnchs "Y"): then each branch names its own default component.</summary>
        public static bool AreBranchesEnabled(string token)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "OADM", "MltpBrnchs") == "Y";
        }
    }
}
