/*
 * Seeds an active distribution rule CC1 and a routing RTG-D straight into the tables. RTG-D has
 * one operation, CUT, and two resource lines, DRILL and SAW, both under routing operation 1. The
 * test then drives the routing screen through ClientUser to find RTG-D, show operation 1's
 * resources and pick CC1 for a resource line through the distribution rule selection screen. It
 * checks the value first in the screen's OprRscDT table, then in the stored RTG3 rows after button
 * 1 saves the routing.
 */
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Routing
{
    /// <summary>
    /// The routing screen's resource grid: its distribution rule list (CFL_Dim6) on a found routing opens the
    /// distribution rule selection screen; the rule picked there shows in the resource line when OK is pressed
    /// and is saved with the routing.
    /// </summary>
    public class ResourceDistributionRuleTests
    {
        [Fact]
        public void TheRulePickedForAResourceLandsInItsLine()
        {
            Company company = FreshDatabase.Make("sbo_test_routing_rule2", "Routings", "Operations", "Resources");
            ClientUser.Rows(company, "INSERT INTO \"OOCR\" (\"OcrCode\", \"OcrName\", \"DimCode\", \"Active\") VALUES ('CC1', 'Assembly hall', 1, 'Y')");
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_ORTG\" (\"Code\", \"Name\", \"DocEntry\", \"U_RtgCode\", \"U_Active\") VALUES ('1', '1', 1, 'RTG-D', 'Y')");
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_RTG1\" (\"Code\", \"LineId\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", \"U_OprSequence\", \"U_LineNum\") VALUES ('1', 1, 'RTG-D', 1, 'CUT', 10, 1)");
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_RTG3\" (\"Code\", \"LineId\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_RtgOprRscCode\", \"U_RscCode\", \"U_LineNum\") VALUES " +
                "('1', 1, 'RTG-D', 1, 1, 'DRILL', 1), ('1', 2, 'RTG-D', 1, 2, 'SAW', 2)");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_13");
            user.Do("menu", "1281");
            user.Do("set", form, "rtgCodBox", "RTG-D");
            user.Do("press", form, "1");
            user.Do("press", form, "rtgRscTab");
            user.Do("set", form, "rtgOprCbx", "1");

            // Later commands are addressed by form ID, so the selection screen that this pick
            // opens is looked up by its type and its UniqueID is kept.
            user.Do("choose", form, "rtgRscGrd", "OcrCodeDS", "1", "CC1");
            string selection = user.Form("DORBEFEN_DistrRule").UniqueID;
            user.Do("choose", selection, "3", "Col02", "1", "CC1");
            user.Do("press", selection, "1");
            // Row index 1 is the second resource line, SAW, as the stored result below shows.
            Assert.Equal("CC1", user.Form("DORBEFEN_Routing").DataSources.DataTables.Item("OprRscDT").GetValue("U_OcrCode", 1));
            user.Do("press", form, "1");
            // Columns are joined by spaces and rows by " | ", so the double space after DRILL is
            // its empty rule and only SAW carries CC1.
            Assert.Equal("DRILL  | SAW CC1", ClientUser.Rows(company, "SELECT \"U_RscCode\", \"U_OcrCode\" FROM \"@DORBEFEN_RTG3\" ORDER BY \"LineId\""));
            company.Disconnect();
        }
    }
}
