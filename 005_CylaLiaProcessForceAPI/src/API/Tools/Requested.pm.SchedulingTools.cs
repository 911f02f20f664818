// Written from its callers in this repo (the team screens link a shift by its shift code).
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class SchedulingTools
    {
        /// <summary>The key (Code) of the shift with the shift code given.</summary>
        public static string GetShiftTableCode(string token, string shiftCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OSHF", "Code", "U_ShfCode", shiftCode);
        }
    }
}
