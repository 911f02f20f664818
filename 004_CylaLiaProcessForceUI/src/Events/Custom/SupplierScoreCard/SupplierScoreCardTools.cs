// Written from its callers (the business partner screen's context menu handler): whether a partner
// already has a supplier score card, and the score card screen's figures loaded on a form opened on one.
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard
{
    internal static class SupplierScoreCardTools
    {
        /// <summary>True when a supplier score card (@DORBEFEN_OSSC) names the partner.</summary>
        public static bool CheckIfSupplierScoreCardAlreadyExists(string token, string bpCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT \"Code\" FROM \"@DORBEFEN_OSSC\" WHERE \"U_BpCode\" = @p0", bpCode);
            return rs.RecordCount > 0;
        }

        /// <summary>Fills the summary and details grids of a score card screen.</summary>
        public static void ExecuteSummaryAndDetailsQueries(this SAPbouiCOM.Form form)
        {
            SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(form);
        }
    }
}
