// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// settings the manufacturing order's operation binding reads (automatic ratios, quantity decimals).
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
    }
}
