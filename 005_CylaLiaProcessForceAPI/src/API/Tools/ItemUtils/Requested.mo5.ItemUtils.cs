using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>The name of the scrap reason with the code given (@DORBEFEN_OSCRS).</summary>
        public static string GetScrapReasonName(string token, string reasonCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OSCRS", "Name", "Code", reasonCode);
        }

        /// <summary>The name of the rework reason with the code given (@DORBEFEN_ORWRS).</summary>
        public static string GetReworkReasonName(string token, string reasonCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_ORWRS", "Name", "Code", reasonCode);
        }
    }
}
