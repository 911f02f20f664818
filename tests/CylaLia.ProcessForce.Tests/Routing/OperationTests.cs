using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Routing
{
    /// <summary>
    /// The operation screen (menu DORBEFEN_14): a found operation's resource combo (resCbx) offers its resources; the
    /// resource chosen shows its property lines, and a line to pick a property in, in the resource property grid; a
    /// resource line's issue type is one of its list, a wrong one typed is refused.
    /// </summary>
    public class OperationTests
    {
        /// <summary>
        /// The lines' U_OprRscCode values, 1 and 2, are what the combo values "1" and "2" select
        /// and what the property lines below point at.
        /// </summary>
        private const string OperationWithTwoResources = @"INSERT INTO ""@DORBEFEN_OOPR"" (""Code"", ""Name"", ""U_OprCode"") VALUES ('1', '1', 'OPX');
            INSERT INTO ""@DORBEFEN_OPR2"" (""Code"", ""LineId"", ""U_OprRscCode"", ""U_RscCode"", ""U_LineNum"") VALUES ('1', 1, 1, 'R1', 1), ('1', 2, 2, 'R2', 2)";

        [Fact]
        public void AFoundOperationsResourcePropertyLineIsShownAndKept()
        {
            Company company = FreshDatabase.Make("sbo_test_routing_oprrscprp", "Operations", "ResourcesProperty", "Wordbook");
            // Seeds one property line for resource 2 with condition EQ, which the test changes to
            // GT.
            ClientUser.Rows(company, OperationWithTwoResources + @";
                INSERT INTO ""@DORBEFEN_OPR3"" (""Code"", ""LineId"", ""U_OprRscCode"", ""U_PrpCode"", ""U_PrpConType"", ""U_LineNum"") VALUES ('1', 1, 2, 'RP1', 'EQ', 1)");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_14");
            var screen = user.Application.Forms.Item(form);
            try
            {
                Find(user, form);
                // Choosing resource 2 shows its property lines; grid row 0 is that EQ line.
                user.Do("set", form, "resCbx", "2");
                user.Do("cell", form, "respeopGrd", "U_PrpConType", "0", "GT");
                user.Do("press", form, "1");

                // "2 RP1 GT" means the line keeps resource 2 and RP1, only the condition changed,
                // and no second row came back.
                Assert.Equal("2 RP1 GT", ClientUser.Rows(company, @"SELECT ""U_OprRscCode"", ""U_PrpCode"", ""U_PrpConType"" FROM ""@DORBEFEN_OPR3"""));
            }
            finally
            {
                screen.Close();
                company.Disconnect();
            }
        }

        [Fact]
        public void APropertyPickedForTheResourceChosenIsSavedOnIt()
        {
            Company company = FreshDatabase.Make("sbo_test_routing_oprrscprppick", "Operations", "ResourcesProperty", "Wordbook");
            ClientUser.Rows(company, OperationWithTwoResources + @";
                INSERT INTO ""@DORBEFEN_OPRR"" (""Code"", ""Name"", ""U_RscPrpCode"") VALUES ('1', '1', 'RP1')");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_14");
            var screen = user.Application.Forms.Item(form);
            try
            {
                Find(user, form);
                user.Do("set", form, "resCbx", "1");
                // Row 0 of the grid is the line offered for a new property; choosing key "1" must
                // fill U_PrpCode with RP1.
                user.Do("choose", form, "respeopGrd", "U_PrpCode", "0", "1");
                user.Do("press", form, "1");

                // The new line is saved on resource 1, the one chosen in the combo.
                Assert.Equal("1 RP1", ClientUser.Rows(company, @"SELECT ""U_OprRscCode"", ""U_PrpCode"" FROM ""@DORBEFEN_OPR3"""));
            }
            finally
            {
                screen.Close();
                company.Disconnect();
            }
        }

        [Fact]
        public void AWordPickedGoesToThePropertyOfTheResourceChosen()
        {
            Company company = FreshDatabase.Make("sbo_test_routing_oprrscword", "Operations", "ResourcesProperty", "Wordbook");
            // Both resources get a line for RP1; RP1 (key '1') lists word RED, which the wordbook
            // stores under key '10'.
            ClientUser.Rows(company, OperationWithTwoResources + @";
                INSERT INTO ""@DORBEFEN_OPR3"" (""Code"", ""LineId"", ""U_OprRscCode"", ""U_PrpCode"", ""U_LineNum"") VALUES ('1', 1, 1, 'RP1', 1), ('1', 2, 2, 'RP1', 1);
                INSERT INTO ""@DORBEFEN_OPRR"" (""Code"", ""Name"", ""U_RscPrpCode"") VALUES ('1', '1', 'RP1');
                INSERT INTO ""@DORBEFEN_PRR1"" (""Code"", ""LineId"", ""U_WordCode"") VALUES ('1', 1, 'RED');
                INSERT INTO ""@DORBEFEN_OWRD"" (""Code"", ""Name"", ""U_WordCode"") VALUES ('10', '10', 'RED')");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_14");
            var screen = user.Application.Forms.Item(form);
            try
            {
                Find(user, form);
                user.Do("set", form, "resCbx", "2");
                // Word key "10" is chosen in row 0, the RP1 line of resource 2.
                user.Do("choose", form, "respeopGrd", "U_WordCode", "0", "10");
                user.Do("press", form, "1");

                // The expected text has fields joined by spaces and rows by " | ": resource 1's
                // word stays empty, hence "1 " followed by a blank, and only resource 2 gets RED.
                Assert.Equal("1  | 2 RED", ClientUser.Rows(company, @"SELECT ""U_OprRscCode"", ""U_WordCode"" FROM ""@DORBEFEN_OPR3"" WHERE ""U_PrpCode"" = 'RP1' ORDER BY ""U_OprRscCode"""));
            }
            finally
            {
                screen.Close();
                company.Disconnect();
            }
        }

        [Fact]
        public void AnIssueTypeNotInItsListIsRefused()
        {
            Company company = FreshDatabase.Make("sbo_test_routing_oprrscissue", "Operations");
            // Only the two resource lines are seeded; this test needs no properties.
            ClientUser.Rows(company, OperationWithTwoResources);
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_14");
            var screen = user.Application.Forms.Item(form);
            try
            {
                Find(user, form);
                // The resource tab replaces the properties tab that Find opened, so the matrix
                // cells can be set.
                user.Do("press", form, "resTab");
                // X is typed as issue type in row 1, the R1 line, alongside a remark in the same
                // line.
                user.Do("cell", form, "Resources", "IssueType", "1", "X");
                user.Do("cell", form, "Resources", "Remarks", "1", "typed");
                user.Do("press", form, "1");

                // The line is saved with issue type M, not X, while the remark typed with it is
                // kept.
                Assert.Equal("R1 M typed", ClientUser.Rows(company, @"SELECT ""U_RscCode"", ""U_IssueType"", ""U_Remarks"" FROM ""@DORBEFEN_OPR2"" WHERE ""LineId"" = 1"));
            }
            finally
            {
                screen.Close();
                company.Disconnect();
            }
        }

        // Operation OPX found, its resource properties tab shown.
        private static void Find(ClientUser user, string form)
        {
            // Menu 1281 comes before the code is typed; the press of "1" then loads OPX.
            user.Do("menu", "1281", form);
            user.Do("set", form, "oprCodBox", "OPX");
            user.Do("press", form, "1");
            user.Do("press", form, "resParTab");
        }
    }
}
