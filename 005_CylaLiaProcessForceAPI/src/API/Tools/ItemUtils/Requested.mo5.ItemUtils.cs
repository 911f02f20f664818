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

        public static class SubContracting
        {
            /// <summary>The procurement document type of the general settings (@DORBEFEN_CONFIG.U_ProDocType, e.g. "PR").</summary>
            public static string GetProcurmentDocumentType(string token)
            {
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_CONFIG", "U_ProDocType");
            }
        }
    }
}
