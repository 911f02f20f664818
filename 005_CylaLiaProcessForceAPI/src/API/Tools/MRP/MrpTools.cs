using CylaLia.ProcessForce.API.Configuration;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools.MRP
{
    /// <summary>Checks the MRP screens make on the general settings before they open.</summary>
    public static partial class MrpTools
    {
        /// <summary>
        /// True when the general settings name the item that MRP's production orders take for
        /// coproducts (U_MrpCoProdItemCode); the MRP wizard and its selection criteria do not open
        /// without it. The settings are read again first, as they may have been saved since.
        /// </summary>
        public static bool IsPOComponentFilled(string token)
        {
            GeneralSettings.Refresh(token ?? string.Empty);
            return !string.IsNullOrWhiteSpace(GeneralSettings.MrpProductionOrderComponent);
        }
    }
}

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
