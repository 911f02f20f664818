/*
 * Drives the routing screen through ClientUser against fresh databases seeded with operation CUT
 * and resource M1, both with Code '1'. Pick starts a new routing with one operation row and
 * resource M1 picked for it, and Add also saves that routing. The tests combine these with finding
 * a routing and opening its Resources tab for operation 1. They then check the stored RTG3 and
 * RTG4 rows, and in one case that RTG2 stays empty. Three of the four tests disconnect in finally.
 */
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Routing
{
    /// <summary>
    /// The routing screen (menu DORBEFEN_13): the Resources tab's operation combo offers the routing's operations; the
    /// operation chosen there shows a line to pick a resource in, and the routing is added with that resource on it; the resource
    /// shows a line to enter a property in, found or just picked, and no line left without a property is saved.
    /// </summary>
    public class RoutingOperationResourceTests
    {
        [Fact]
        public void AResourcePickedForAnOperationIsSavedOnIt()
        {
            Company company = FreshDatabase.Make("sbo_test_routing_oprrsc", "Routings", "Operations", "Resources");
            try
            {
                ClientUser.Rows(company, @"INSERT INTO ""@DORBEFEN_OOPR"" (""Code"", ""Name"", ""U_OprCode"", ""U_OprName"") VALUES ('1', '1', 'CUT', 'Cutting');
                    INSERT INTO ""@DORBEFEN_ORSC"" (""Code"", ""Name"", ""U_RscCode"", ""U_RscName"", ""U_RscType"") VALUES ('1', '1', 'M1', 'Machine one', 'M')");
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_13");
                Add(user, form, "RTG1");

                Assert.Equal("RTG1 1 1 M1", ClientUser.Rows(company, @"SELECT ""U_RtgCode"", ""U_RtgOprCode"", ""U_RtgOprRscCode"", ""U_RscCode"" FROM ""@DORBEFEN_RTG3"""));
            }
            finally
            {
                company.Disconnect();
            }
        }

        /// <summary>A routing added after one found with its resources shown has its own resource lines only.</summary>
        [Fact]
        public void ARoutingAddedAfterAFoundOneHasItsOwnResourcesOnly()
        {
            Company company = FreshDatabase.Make("sbo_test_routing_addafterfind", "Routings", "Operations", "Resources");
            ClientUser.Rows(company, @"INSERT INTO ""@DORBEFEN_OOPR"" (""Code"", ""Name"", ""U_OprCode"", ""U_OprName"") VALUES ('1', '1', 'CUT', 'Cutting');
                INSERT INTO ""@DORBEFEN_ORSC"" (""Code"", ""Name"", ""U_RscCode"", ""U_RscName"", ""U_RscType"") VALUES ('1', '1', 'M1', 'Machine one', 'M')");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_13");
            // RTG1 is added, found and its resources shown for operation 1, so the grid holds
            // RTG1's line when Add starts RTG2.
            Add(user, form, "RTG1");
            user.Do("menu", "1281", form);
            user.Do("set", form, "rtgCodBox", "RTG1");
            user.Do("press", form, "1");
            user.Do("press", form, "rtgRscTab");
            user.Do("set", form, "rtgOprCbx", "1");
            Add(user, form, "RTG2");

            // One row per routing, ordered by Code; a resource line carried over from RTG1 into
            // RTG2 would add a third row.
            Assert.Equal("RTG1 M1 | RTG2 M1", ClientUser.Rows(company, @"SELECT ""U_RtgCode"", ""U_RscCode"" FROM ""@DORBEFEN_RTG3"" ORDER BY ""Code"""));
            user.Form("DORBEFEN_Routing").Close();
            company.Disconnect();
        }

        [Fact]
        public void APropertyEnteredForAResourceIsSavedAndNoEmptyPropertyLine()
        {
            Company company = FreshDatabase.Make("sbo_test_routing_rscprp", "Routings", "Operations", "Resources", "ResourcesProperty");
            try
            {
                ClientUser.Rows(company, @"INSERT INTO ""@DORBEFEN_OOPR"" (""Code"", ""Name"", ""U_OprCode"", ""U_OprName"") VALUES ('1', '1', 'CUT', 'Cutting');
                    INSERT INTO ""@DORBEFEN_ORSC"" (""Code"", ""Name"", ""U_RscCode"", ""U_RscName"", ""U_RscType"") VALUES ('1', '1', 'M1', 'Machine one', 'M')");
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_13");
                Add(user, form, "RTG1");
                user.Do("menu", "1281", form);
                user.Do("set", form, "rtgCodBox", "RTG1");
                user.Do("press", form, "1");
                user.Do("press", form, "rtgRscTab");
                user.Do("set", form, "rtgOprCbx", "1");
                // Pressing resource row 0 shows that resource's property grid, where row 0 gets
                // property code RP1.
                user.Do("press", form, "rtgRscGrd", "0");
                user.Do("cell", form, "rtgRPrGrd", "U_PrpCode", "0", "RP1");
                user.Do("press", form, "1");

                Assert.Equal("1 1 RP1", ClientUser.Rows(company, @"SELECT ""U_RtgOprCode"", ""U_RtgOprRscCode"", ""U_PrpCode"" FROM ""@DORBEFEN_RTG4"""));
                // No operation property is entered, so any RTG2 row here would be an operation
                // property line without a property.
                Assert.Equal("0", ClientUser.Rows(company, @"SELECT COUNT(*) FROM ""@DORBEFEN_RTG2"""));
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void APropertyEnteredForAResourceJustPickedIsSaved()
        {
            Company company = FreshDatabase.Make("sbo_test_routing_rscprpnew", "Routings", "Operations", "Resources", "ResourcesProperty");
            try
            {
                ClientUser.Rows(company, @"INSERT INTO ""@DORBEFEN_OOPR"" (""Code"", ""Name"", ""U_OprCode"", ""U_OprName"") VALUES ('1', '1', 'CUT', 'Cutting');
                    INSERT INTO ""@DORBEFEN_ORSC"" (""Code"", ""Name"", ""U_RscCode"", ""U_RscName"", ""U_RscType"") VALUES ('1', '1', 'M1', 'Machine one', 'M')");
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_13");
                // Pick leaves the routing unsaved, so the property goes onto a resource line that
                // exists only on the screen, and both are saved by the one press of button 1.
                Pick(user, form, "RTG1");
                user.Do("press", form, "rtgRscGrd", "0");
                user.Do("cell", form, "rtgRPrGrd", "U_PrpCode", "0", "RP1");
                user.Do("press", form, "1");

                Assert.Equal("1 1 RP1", ClientUser.Rows(company, @"SELECT ""U_RtgOprCode"", ""U_RtgOprRscCode"", ""U_PrpCode"" FROM ""@DORBEFEN_RTG4"""));
            }
            finally
            {
                company.Disconnect();
            }
        }

        // A new routing with operation 1 and resource 1 picked for it, added.
        private static void Add(ClientUser user, string form, string code)
        {
            Pick(user, form, code);
            user.Do("press", form, "1");
        }

        // A new routing with operation 1 and resource 1 picked for it.
        private static void Pick(ClientUser user, string form, string code)
        {
            // Menu 1282 starts the new routing; the right-click and menu 1292 then add the empty
            // operation row that Code "1", CUT, is chosen into.
            user.Do("menu", "1282", form);
            user.Do("set", form, "rtgCodBox", code);
            user.Do("rclick", form, "rtgOprMtx");
            user.Do("menu", "1292", form);
            user.Do("choose", form, "rtgOprMtx", "oprCodCol", "1", "1");
            user.Do("press", form, "rtgRscTab");
            // Combo value "1" is the routing operation just added; resource grid row "0" then gets
            // Code "1", M1.
            user.Do("set", form, "rtgOprCbx", "1");
            user.Do("choose", form, "rtgRscGrd", "U_RscCode", "0", "1");
        }
    }
}
