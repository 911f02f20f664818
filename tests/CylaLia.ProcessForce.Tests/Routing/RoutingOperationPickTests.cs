/*
 * Builds routings on the routing screen through ClientUser by adding empty operation rows and
 * picking operations into them, saves them and checks the saved line tables with SQL. The first
 * test checks RTG1's operation lines, their numbers and sequences, and the name shown after a
 * find. The second test checks that one picked operation copies its property line, resource lines
 * and resource property line into RTG2, RTG3 and RTG4 under routing operation 1. Its property rows
 * are also checked in the screen's grids before saving.
 */
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Routing
{
    /// <summary>
    /// The routing screen (menu DORBEFEN_13): operations picked into the empty rows the user adds (Data > Add Row from the
    /// right-click menu) are saved as the routing's lines, numbered with their sequences, and show their names when found.
    /// </summary>
    public class RoutingOperationPickTests
    {
        [Fact]
        public void TwoPickedOperationsAreSavedAsTheRoutingsNumberedLines()
        {
            Company company = FreshDatabase.Make("sbo_test_rtg_pickedlines", "Routings", "Operations");
            // CUT has Code '1' and WELD has Code '2', so the loop's row n is picked with Code n.
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_OOPR\" (\"Code\", \"Name\", \"U_OprCode\", \"U_OprName\") VALUES ('1', '1', 'CUT', 'Cutting'), ('2', '2', 'WELD', 'Welding')");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_13");
            user.Do("menu", "1282");
            user.Do("set", form, "rtgCodBox", "RTG1");
            user.Do("rclick", form, "rtgOprMtx");
            // Each pass adds one empty row and picks into it: row "1" gets CUT and row "2" gets
            // WELD.
            foreach (string row in new[] { "1", "2" })
            {
                user.Do("menu", "1292");
                user.Do("choose", form, "rtgOprMtx", "oprCodCol", row, row);
            }
            user.Do("press", form, "1");
            user.Do("menu", "1281");
            user.Do("set", form, "rtgCodBox", "RTG1");
            user.Do("press", form, "1");

            // No sequences are entered here, yet the stored lines carry 10 and 20; the routing
            // operation numbers 1 and 2 follow the order the operations were picked in.
            Assert.Equal("RTG1 1 CUT 10 | RTG1 2 WELD 20", ClientUser.Rows(company,
                "SELECT \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", \"U_OprSequence\" FROM \"@DORBEFEN_RTG1\" ORDER BY \"LineId\""));
            var lines = (Gui.Matrix)user.Form("DORBEFEN_Routing").Items.Item("rtgOprMtx").Specific;
            // Row 2's name column shows WELD's name, Welding, as seeded in OOPR.
            Assert.Equal("Welding", ((Gui.EditText)lines.Columns.Item("oprNamCol").Cells.Item(2).Specific).Value);
            user.Form("DORBEFEN_Routing").Close();
        }

        /// <summary>
        /// An operation picked brings its lines under the routing operation's number: its property line, its resources
        /// (times and default flag) and their property line, shown in the screen's grids as their rows are pressed and saved.
        /// </summary>
        [Fact]
        public void APickedOperationBringsItsPropertiesResourcesAndResourceProperties()
        {
            Company company = FreshDatabase.Make("sbo_test_rtg_picklines", "Routings", "Operations", "Resources", "OperationProperties", "ResourcesProperty");
            ClientUser.Rows(company, @"INSERT INTO ""@DORBEFEN_OOPR"" (""Code"", ""Name"", ""U_OprCode"", ""U_OprName"") VALUES ('1', '1', 'OPX', 'Mixing');
                INSERT INTO ""@DORBEFEN_OPR1"" (""Code"", ""LineId"", ""U_PrpCode"", ""U_PrpConType"") VALUES ('1', 1, 'PRP1', 'EQ');
                INSERT INTO ""@DORBEFEN_OPR2"" (""Code"", ""LineId"", ""U_OprRscCode"", ""U_RscCode"", ""U_IsDefault"", ""U_SetupTime"", ""U_RunTime"") VALUES ('1', 1, 1, 'R1', 'Y', 15, 0), ('1', 2, 2, 'R2', 'N', 0, 20);
                INSERT INTO ""@DORBEFEN_OPR3"" (""Code"", ""LineId"", ""U_OprRscCode"", ""U_PrpCode"", ""U_PrpConType"", ""U_PrpConValue"") VALUES ('1', 1, 1, 'RP1', 'EQ', 100)");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_13");
            user.Do("menu", "1282");
            user.Do("set", form, "rtgCodBox", "RTG1");
            user.Do("rclick", form, "rtgOprMtx");
            user.Do("menu", "1292");
            user.Do("choose", form, "rtgOprMtx", "oprCodCol", "1", "1");
            // Pressing operation row 1 fills the operation property grid; pressing resource row 0,
            // after choosing operation 1, fills the resource property grid.
            user.Do("press", form, "rtgOprMtx", "1");
            user.Do("press", form, "rtgRscTab");
            user.Do("set", form, "rtgOprCbx", "1");
            user.Do("press", form, "rtgRscGrd", "0");
            Gui.Form routing = user.Form("DORBEFEN_Routing");
            Assert.Equal("PRP1", ((Gui.Grid)routing.Items.Item("rtgOPrGrd").Specific).DataTable.GetValue("U_PrpCode", 0));
            Assert.Equal("RP1", ((Gui.Grid)routing.Items.Item("rtgRPrGrd").Specific).DataTable.GetValue("U_PrpCode", 0));
            user.Do("press", form, "1");

            Assert.Equal("RTG1 1 PRP1 EQ", ClientUser.Rows(company, @"SELECT ""U_RtgCode"", ""U_RtgOprCode"", ""U_PrpCode"", ""U_PrpConType"" FROM ""@DORBEFEN_RTG2"""));
            // The resource rows keep OPR2's values: R1 is the default with setup 15 and run 0, and
            // R2 is not, with setup 0 and run 20; they are numbered 1 and 2 under routing
            // operation 1.
            Assert.Equal("RTG1 1 1 R1 Y 15 0 | RTG1 1 2 R2 N 0 20", ClientUser.Rows(company,
                @"SELECT ""U_RtgCode"", ""U_RtgOprCode"", ""U_RtgOprRscCode"", ""U_RscCode"", ""U_IsDefault"", ""U_SetupTime"", ""U_RunTime"" FROM ""@DORBEFEN_RTG3"" ORDER BY ""LineId"""));
            Assert.Equal("RTG1 1 1 RP1 100", ClientUser.Rows(company, @"SELECT ""U_RtgCode"", ""U_RtgOprCode"", ""U_RtgOprRscCode"", ""U_PrpCode"", ""U_PrpConValue"" FROM ""@DORBEFEN_RTG4"""));
            routing.Close();
        }
    }
}
