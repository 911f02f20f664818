/*
 * Tests how the technology screen keeps a found bill's own routing lines, using bill B1 seeded
 * from the Bill statement. The tests add an operation and a resource, change a routing row, walk
 * the property tabs, add a resource property, and switch routings. Each test seeds master data in
 * a fresh database with several add-on modules and finds B1 through Find. It acts through
 * ClientUser.Do, and after button 1 saves it reads the stored rows back with ClientUser.Rows.
 */
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    /// <summary>
    /// The bill of materials technology screen (menu DORBEFEN_81) behind the licence check, on a bill found (B1, routing RT1
    /// with operation OP1 and resource R1): an operation and a resource added on the bill take their numbers and the
    /// operation's lines; a routing row changed keeps only the new routing's lines; the property tabs list the bill's routings,
    /// and after a Find of another bill none of the first bill's operations; a resource without a property line shows one to add a
    /// line to and to pick a property in, and no line left without a property is saved.
    /// </summary>
    public class BillOfMaterialsTechnologyOwnLinesTests
    {
        private const string Bill = @"INSERT INTO ""@DORBEFEN_OBOM"" (""Code"", ""Name"", ""U_ItemCode"") VALUES ('B1', 'B1', 'BOMT-OWN');
            INSERT INTO ""@DORBEFEN_BOM11"" (""Code"", ""LineId"", ""U_RtgCode"") VALUES ('B1', 1, 'RT1');
            INSERT INTO ""@DORBEFEN_BOM12"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_RtgOprCode"", ""U_OprCode"", ""U_OprSequence"", ""U_LineNum"") VALUES ('B1', 1, 'RT1', 1, 'OP1', 10, 1);
            INSERT INTO ""@DORBEFEN_BOM13"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_RtgOprCode"", ""U_OprCode"", ""U_PrpCode"", ""U_LineNum"") VALUES ('B1', 1, 'RT1', 1, 'OP1', 'P1', 1);
            INSERT INTO ""@DORBEFEN_BOM16"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_RtgOprCode"", ""U_RtgOprRscCode"", ""U_OprCode"", ""U_RscCode"", ""U_LineNum"") VALUES ('B1', 1, 'RT1', 1, 1, 'OP1', 'R1', 1);";

        [Fact]
        public void AnOperationAndAResourceAddedOnTheBillTakeTheirNumbersAndTheOperationsLines()
        {
            var company = FreshDatabase.Make("sbo_test_bomt_ownopr", "BillOfMaterials", "ItemDetails", "Routings", "Operations", "Resources");
            try
            {
                // Master operation OPY (record 1) with property PY and resource R2, and R2's
                // resource property RP1; plus master resource R3 (record 3).
                ClientUser.Rows(company, Bill + @"
                    INSERT INTO ""@DORBEFEN_OOPR"" (""Code"", ""Name"", ""U_OprCode"") VALUES ('1', '1', 'OPY');
                    INSERT INTO ""@DORBEFEN_OPR1"" (""Code"", ""LineId"", ""U_PrpCode"") VALUES ('1', 1, 'PY');
                    INSERT INTO ""@DORBEFEN_OPR2"" (""Code"", ""LineId"", ""U_OprRscCode"", ""U_RscCode"") VALUES ('1', 1, 1, 'R2');
                    INSERT INTO ""@DORBEFEN_OPR3"" (""Code"", ""LineId"", ""U_OprRscCode"", ""U_PrpCode"") VALUES ('1', 1, 1, 'RP1');
                    INSERT INTO ""@DORBEFEN_ORSC"" (""Code"", ""Name"", ""U_RscCode"") VALUES ('3', '3', 'R3')");
                var user = new ClientUser();
                string form = Find(user);
                // Delete-free add: the context menu entry _BMOperAdd0 opens a row, record 1 (OPY)
                // is chosen into it, and the row click selects it, so the resource grid's add goes
                // to OPY.
                user.Do("rclick", form, "OprGrd", "U_OprCode", "0");
                user.Do("menu", "_BMOperAdd0");
                user.Do("choose", form, "OprGrd", "U_OprCode", "0", "1");
                user.Do("press", form, "OprGrd", "0");
                user.Do("rclick", form, "OprRscGrd", "U_RscCode", "0");
                user.Do("menu", "_BMResAdd0");
                user.Do("choose", form, "OprRscGrd", "U_RscCode", "0", "3");
                user.Do("press", form, "1");

                // OPY follows OP1 as routing operation 2 with sequence 20: 1 becomes 2, and 10
                // becomes 20 in steps of ten.
                Assert.Equal("1 OP1 10 | 2 OPY 20", ClientUser.Rows(company, @"SELECT ""U_RtgOprCode"", ""U_OprCode"", ""U_OprSequence"" FROM ""@DORBEFEN_BOM12"" ORDER BY 1"));
                // OPY brings its master resource R2 as resource 1. The R3 added by hand follows as
                // resource 2. R1 stays on operation 1.
                Assert.Equal("1 1 R1 | 2 1 R2 | 2 2 R3", ClientUser.Rows(company, @"SELECT ""U_RtgOprCode"", ""U_RtgOprRscCode"", ""U_RscCode"" FROM ""@DORBEFEN_BOM16"" ORDER BY 1, 2"));
                // OPY's master property PY is copied under routing operation 2, beside OP1's P1.
                Assert.Equal("1 P1 | 2 PY", ClientUser.Rows(company, @"SELECT ""U_RtgOprCode"", ""U_PrpCode"" FROM ""@DORBEFEN_BOM13"" ORDER BY 1"));
                // R2's resource property RP1 is stored for RT1, operation 2, resource 1; no line
                // is stored for R3.
                Assert.Equal("RT1 2 OPY 1 RP1", ClientUser.Rows(company, @"SELECT ""U_RtgCode"", ""U_RtgOprCode"", ""U_OprCode"", ""U_RtOpRscCode"", ""U_PrpCode"" FROM ""@DORBEFEN_BOM17"""));
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void ARoutingRowChangedKeepsOnlyTheNewRoutingsLines()
        {
            var company = FreshDatabase.Make("sbo_test_bomt_rtgchg", "BillOfMaterials", "ItemDetails", "Routings", "Operations", "Resources");
            try
            {
                // Master routing RT2 (record 2) with one operation OPY and its resource R2, and no
                // properties.
                ClientUser.Rows(company, Bill + @"
                    INSERT INTO ""@DORBEFEN_ORTG"" (""Code"", ""Name"", ""U_RtgCode"") VALUES ('2', '2', 'RT2');
                    INSERT INTO ""@DORBEFEN_RTG1"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_RtgOprCode"", ""U_OprCode"", ""U_OprSequence"") VALUES ('2', 1, 'RT2', 1, 'OPY', 10);
                    INSERT INTO ""@DORBEFEN_RTG3"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_RtgOprCode"", ""U_RtgOprRscCode"", ""U_RscCode"") VALUES ('2', 1, 'RT2', 1, 1, 'R2')");
                var user = new ClientUser();
                string form = Find(user);
                // Record 2 chosen in row 1's routing cell replaces RT1 in the bill's one routing
                // row.
                user.Do("choose", form, "Routings", "rtCodCol", "1", "2");
                user.Do("press", form, "1");

                // ORDER BY 1 sorts the O, P and R rows. The expected string has no P row, so RT1's
                // property P1 is gone with RT1's operation and resource.
                Assert.Equal("O RT2 OPY | R RT2 R2", ClientUser.Rows(company, @"SELECT 'O', ""U_RtgCode"", ""U_OprCode"" FROM ""@DORBEFEN_BOM12""
                    UNION ALL SELECT 'P', ""U_RtgCode"", ""U_PrpCode"" FROM ""@DORBEFEN_BOM13"" UNION ALL SELECT 'R', ""U_RtgCode"", ""U_RscCode"" FROM ""@DORBEFEN_BOM16"" ORDER BY 1"));
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void ThePropertyTabsListTheBillsRoutingsAndShowTheLinesOfTheOperationChosen()
        {
            var company = FreshDatabase.Make("sbo_test_bomt_rtgcbx", "BillOfMaterials", "ItemDetails", "Routings", "Operations", "Resources");
            try
            {
                // A second bill B2 of item BOMT-TWO, with no routing lines, is added for the Find
                // below.
                ClientUser.Rows(company, Bill + @"INSERT INTO ""@DORBEFEN_OOPR"" (""Code"", ""Name"", ""U_OprCode"") VALUES ('1', '1', 'OP1');
                    INSERT INTO ""@DORBEFEN_OBOM"" (""Code"", ""Name"", ""U_ItemCode"") VALUES ('B2', 'B2', 'BOMT-TWO')");
                var user = new ClientUser();
                string form = Find(user);
                var screen = user.Application.Forms.Item(form);
                // In each of the five routing combos, the last valid value is the bill's routing
                // RT1.
                foreach (string combo in new[] { "rtgOPCbx", "rtgRPCbx", "rtgInCbx", "rtgOBCbx", "rtgOBPCbx" })
                {
                    var values = ((Gui.ComboBox)screen.Items.Item(combo).Specific).ValidValues;
                    Assert.Equal("RT1", values.Item(values.Count - 1).Value);
                }
                // On tab RtTab2, routing RT1 and operation 1 bring OP1's property P1 into
                // OperPrpDT's first row.
                user.Do("press", form, "RtTab2");
                user.Do("set", form, "rtgOPCbx", "RT1");
                user.Do("set", form, "operOPCbx", "1");

                Assert.Equal("P1", screen.DataSources.DataTables.Item("OperPrpDT").GetValue("U_PrpCode", 0));
                // After B2 is found, the operation combo is asserted to hold one valid value.
                user.Do("menu", "1281", form);
                user.Do("set", form, "7", "BOMT-TWO");
                user.Do("press", form, "1");
                Assert.Equal(1, ((Gui.ComboBox)screen.Items.Item("operOPCbx").Specific).ValidValues.Count);
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void AResourceWithoutAPropertyLineGetsOnePickedAndNoEmptyLineIsSaved()
        {
            var company = FreshDatabase.Make("sbo_test_bomt_rscprp", "BillOfMaterials", "ItemDetails", "Routings", "Operations", "Resources", "ResourcesProperty");
            try
            {
                // Master data for OP1, resource R1 and resource property RP1, each as record 1. B1
                // has no resource property lines yet.
                ClientUser.Rows(company, Bill + @"INSERT INTO ""@DORBEFEN_OOPR"" (""Code"", ""Name"", ""U_OprCode"") VALUES ('1', '1', 'OP1');
                    INSERT INTO ""@DORBEFEN_ORSC"" (""Code"", ""Name"", ""U_RscCode"") VALUES ('1', '1', 'R1');
                    INSERT INTO ""@DORBEFEN_OPRR"" (""Code"", ""Name"", ""U_RscPrpCode"") VALUES ('1', '1', 'RP1')");
                var user = new ClientUser();
                string form = Find(user);
                // Tab RtTab3 with routing RT1, operation 1 and resource 1 selected shows ResPropDT
                // for R1.
                user.Do("press", form, "RtTab3");
                user.Do("set", form, "rtgRPCbx", "RT1");
                user.Do("set", form, "operRPCbx", "1");
                user.Do("set", form, "resRPCbx", "1");
                // The _BMResPrpAdd0 entry adds a row, so ResPropDT holds two rows. Record 1 (RP1)
                // is then chosen into row 0.
                user.Do("rclick", form, "ResPrpGrd", "U_PrpCode", "0");
                user.Do("menu", "_BMResPrpAdd0");
                Assert.Equal(2, user.Application.Forms.Item(form).DataSources.DataTables.Item("ResPropDT").Rows.Count);
                user.Do("choose", form, "ResPrpGrd", "U_PrpCode", "0", "1");
                user.Do("press", form, "1");

                // Only the row with RP1 is saved, for RT1, operation 1, resource 1; the operation
                // property P1 stays as it was.
                Assert.Equal("RT1 1 1 RP1", ClientUser.Rows(company, @"SELECT ""U_RtgCode"", ""U_RtgOprCode"", ""U_RtOpRscCode"", ""U_PrpCode"" FROM ""@DORBEFEN_BOM17"""));
                Assert.Equal("P1", ClientUser.Rows(company, @"SELECT ""U_PrpCode"" FROM ""@DORBEFEN_BOM13"""));
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void AnotherRoutingSelectedShowsTheResourcesOfItsFirstOperation()
        {
            var company = FreshDatabase.Make("sbo_test_bomt_rtgsel", "BillOfMaterials", "ItemDetails", "Routings", "Operations", "Resources");
            try
            {
                // A second routing RT2 is added, plus operation OP2 (RT1's operation 2, resource
                // R2) and OP3 (RT2's operation 1, resource R3).
                ClientUser.Rows(company, Bill + @"
                    INSERT INTO ""@DORBEFEN_BOM11"" (""Code"", ""LineId"", ""U_RtgCode"") VALUES ('B1', 2, 'RT2');
                    INSERT INTO ""@DORBEFEN_BOM12"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_RtgOprCode"", ""U_OprCode"", ""U_OprSequence"", ""U_LineNum"") VALUES
                        ('B1', 2, 'RT1', 2, 'OP2', 20, 2), ('B1', 3, 'RT2', 1, 'OP3', 10, 3);
                    INSERT INTO ""@DORBEFEN_BOM16"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_RtgOprCode"", ""U_RtgOprRscCode"", ""U_OprCode"", ""U_RscCode"", ""U_LineNum"") VALUES
                        ('B1', 2, 'RT1', 2, 1, 'OP2', 'R2', 2), ('B1', 3, 'RT2', 1, 1, 'OP3', 'R3', 3)");
                var user = new ClientUser();
                string form = Find(user);
                var resources = user.Application.Forms.Item(form).DataSources.DataTables.Item("OprRscGrdDT");
                // Routings row 1 is RT1. The operations grid row 1 is its second operation OP2, so
                // the resource grid shows R2.
                user.Do("press", form, "Routings", "1");
                user.Do("press", form, "OprGrd", "1");
                Assert.Equal("R2", resources.GetValue("U_RscCode", 0));

                // Row 2 selects RT2, and the resource grid must hold only R3, the resource of
                // RT2's first operation.
                user.Do("press", form, "Routings", "2");

                Assert.Equal(1, resources.Rows.Count);
                Assert.Equal("R3", resources.GetValue("U_RscCode", 0));
            }
            finally
            {
                company.Disconnect();
            }
        }

        // The technology screen opened and the bill of item BOMT-OWN found on it.
        private static string Find(ClientUser user)
        {
            // The returned form ID is what every later Do and Forms.Item call in the tests
            // addresses.
            string form = user.Open("DORBEFEN_81");
            user.Do("menu", "1281", form);
            user.Do("set", form, "7", "BOMT-OWN");
            user.Do("press", form, "1");
            return form;
        }
    }
}
