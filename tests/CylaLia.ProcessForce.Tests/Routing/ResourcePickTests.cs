/*
 * Picks one resource on each of three screens and checks that the picked line gets that resource's
 * values. All three tests seed the same resource L1 through Resource and compare the line's Fields
 * against Values. The operation and routing tests read the saved line table after OK. The bill of
 * materials test fills a line in the screen's @DORBEFEN_BOM16 data source itself and reads it back
 * without saving. Each test disconnects its company in finally.
 */
using System.Linq;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Routing
{
    /// <summary>
    /// A resource picked on a resource line of the operation screen (menu DORBEFEN_14), the routing screen
    /// (DORBEFEN_13) and the bill of materials technology screen (DORBEFEN_81) gives the line the resource's times,
    /// rates, type, cycles, cycle capacity and issue method (as its issue type).
    /// </summary>
    public class ResourcePickTests
    {
        /// <summary>
        /// One resource, L1, with a different value in nearly every field: times 1 to 4, three
        /// kinds of rate, cycles Y with capacity 5, type L and issue method B. A value copied into
        /// the wrong column changes the joined string that is compared.
        /// </summary>
        private const string Resource = @"INSERT INTO ""@DORBEFEN_ORSC"" (""Code"", ""Name"", ""U_RscCode"", ""U_RscName"", ""U_QueueTime"", ""U_SetupTime"", ""U_RunTime"", ""U_StockTime"",
            ""U_QueueRate"", ""U_SetupRate"", ""U_RunRate"", ""U_StockRate"", ""U_HasCycles"", ""U_CycleCap"", ""U_RscType"", ""U_IssueMthd"") VALUES ('1', '1', 'L1', 'Labour one', 1, 2, 3, 4, 'FM', 'FM', 'MPP', 'FH', 'Y', 5, 'L', 'B')";

        /// <summary>
        /// These are the line columns read back, in the order of Values; the line's U_IssueType is
        /// compared with the resource's U_IssueMthd value B.
        /// </summary>
        private static readonly string[] Fields = { "U_RscCode", "U_QueueTime", "U_SetupTime", "U_RunTime", "U_StockTime", "U_QueueRate", "U_SetupRate", "U_RunRate", "U_StockRate", "U_HasCycles", "U_CycleCap", "U_RscType", "U_IssueType" };

        /// <summary>
        /// The expected line values, one per entry of Fields in the same order, joined by single
        /// spaces.
        /// </summary>
        private const string Values = "L1 1 2 3 4 FM FM MPP FH Y 5 L B";

        [Fact]
        public void AResourcePickedOnAnOperationGivesItsLineTheResourcesValues()
        {
            Company company = FreshDatabase.Make("sbo_test_routing_rscpick_opr", "Operations", "Resources");
            try
            {
                ClientUser.Rows(company, Resource);
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_14");
                user.Do("set", form, "oprCodBox", "CUT");
                user.Do("press", form, "resTab");
                user.Do("rclick", form, "Resources");
                user.Do("menu", "1292", form);
                // Row "1" of the Resources matrix is the row just added; value "1" is L1's Code.
                user.Do("choose", form, "Resources", "ResCodCol", "1", "1");
                user.Do("press", form, "1");

                // Quotes each field name to build the column list; there is no WHERE, so OPR2 is
                // expected to hold this one line only.
                Assert.Equal(Values, ClientUser.Rows(company, "SELECT " + string.Join(", ", Fields.Select(p => "\"" + p + "\"")) + " FROM \"@DORBEFEN_OPR2\""));
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void AResourcePickedOnARoutingGivesItsLineTheResourcesValues()
        {
            Company company = FreshDatabase.Make("sbo_test_routing_rscpick_rtg", "Routings", "Operations", "Resources");
            try
            {
                // The resource and the operation CUT are inserted in one call, separated by a
                // semicolon.
                ClientUser.Rows(company, Resource + @"; INSERT INTO ""@DORBEFEN_OOPR"" (""Code"", ""Name"", ""U_OprCode"", ""U_OprName"") VALUES ('1', '1', 'CUT', 'Cutting')");
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_13");
                user.Do("menu", "1282", form);
                user.Do("set", form, "rtgCodBox", "RTG1");
                user.Do("rclick", form, "rtgOprMtx");
                user.Do("menu", "1292", form);
                // Code "1" puts CUT into the first operation row; the combo value "1" below then
                // selects that routing operation on the Resources tab.
                user.Do("choose", form, "rtgOprMtx", "oprCodCol", "1", "1");
                user.Do("press", form, "rtgRscTab");
                user.Do("set", form, "rtgOprCbx", "1");
                // Resource grid rows are addressed from "0", while the operation matrix rows above
                // start at "1".
                user.Do("choose", form, "rtgRscGrd", "U_RscCode", "0", "1");
                user.Do("press", form, "1");

                Assert.Equal(Values, ClientUser.Rows(company, "SELECT " + string.Join(", ", Fields.Select(p => "\"" + p + "\"")) + " FROM \"@DORBEFEN_RTG3\""));
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void AResourcePickedOnABillsResourcesGridGivesItsLineTheResourcesValues()
        {
            Company company = FreshDatabase.Make("sbo_test_routing_rscpick_bom", "BillOfMaterials", "Routings", "Resources");
            try
            {
                ClientUser.Rows(company, Resource);
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_81");
                user.Application.ActivateMenuItem("1282");
                user.Do("set", form, "7", "FG");
                Gui.Form shownForm = user.Form("DORBEFEN_OBOMTech");
                var resources = shownForm.DataSources.DBDataSources.Item("@DORBEFEN_BOM16");
                var shown = shownForm.DataSources.DataTables.Item("OprRscGrdDT");
                // Adds one record to the data source and one row to the grid's table; the loop
                // below fills record and row 0 of each.
                resources.InsertRecord(resources.Size);
                shown.Rows.Add();
                foreach (var field in new[] { "U_RtgCode", "U_OprCode", "U_RscCode", "U_LineNum", "U_RtgOprCode", "U_RtgOprRscCode" })
                {
                    // RTG1, CUT and M1 go into the code fields; U_LineNum and the two numbering
                    // fields get "1".
                    var value = field == "U_RtgCode" ? "RTG1" : field == "U_OprCode" ? "CUT" : field == "U_RscCode" ? "M1" : "1";
                    resources.SetValue(field, 0, value);
                    // The numbering fields go into the DataTable as the integer 1 and the code
                    // fields as strings.
                    if (value == "1") shown.SetValue(field, 0, 1); else shown.SetValue(field, 0, value);
                }

                // Picking Code "1" replaces the seeded M1 with L1, which Values expects as its
                // first field.
                user.Do("choose", form, "OprRscGrd", "U_RscCode", "0", "1");

                // Each value is trimmed, and one containing a dot loses its trailing zeros and
                // then the dot, so a value like "5.000000" becomes "5" and matches Values.
                Assert.Equal(Values, string.Join(" ", Fields.Select(p => resources.GetValue(p, 0).Trim()).Select(p => p.Contains('.') ? p.TrimEnd('0').TrimEnd('.') : p)));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
