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
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_OOPR\" (\"Code\", \"Name\", \"U_OprCode\", \"U_OprName\") VALUES ('1', '1', 'CUT', 'Cutting'), ('2', '2', 'WELD', 'Welding')");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_13");
            user.Do("menu", "1282");
            user.Do("set", form, "rtgCodBox", "RTG1");
            user.Do("rclick", form, "rtgOprMtx");
            foreach (string row in new[] { "1", "2" })
            {
                user.Do("menu", "1292");
                user.Do("choose", form, "rtgOprMtx", "oprCodCol", row, row);
            }
            user.Do("press", form, "1");
            user.Do("menu", "1281");
            user.Do("set", form, "rtgCodBox", "RTG1");
            user.Do("press", form, "1");

            Assert.Equal("RTG1 1 CUT 10 | RTG1 2 WELD 20", ClientUser.Rows(company,
                "SELECT \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", \"U_OprSequence\" FROM \"@DORBEFEN_RTG1\" ORDER BY \"LineId\""));
            var lines = (Gui.Matrix)user.Form("DORBEFEN_Routing").Items.Item("rtgOprMtx").Specific;
            Assert.Equal("Welding", ((Gui.EditText)lines.Columns.Item("oprNamCol").Cells.Item(2).Specific).Value);
            user.Form("DORBEFEN_Routing").Close();
        }
    }
}
