/*
 * Each test builds its own database, seeds the item, its revisions and a bill with plain SQL
 * through ClientUser.Rows, and then drives the order screen through a ClientUser. The item is
 * chosen in field 11 and item 1 is pressed, after which the test reads the saved order tables back
 * as text. The expectations treat Rows' result as each row's values joined by spaces. Both tests
 * disconnect the company in finally, so a failed assertion still releases the connection.
 */
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// The manufacturing order screen (menu DORBEFEN_6): the item picked for the order gives it its name, its default
    /// revision (the revision list holding the item's revisions) and the item's bill of that revision with its lines; the order
    /// is added with the bill's line, numbered, at the bill's quantity, and with the property lines of the bill's
    /// default routing.
    /// </summary>
    public class ManufacturingOrderItemPickTests
    {
        [Fact]
        public void APickedItemFillsTheOrderFromItsBill()
        {
            Company company = FreshDatabase.Make("sbo_test_manufacturingorder_itempick", "ManufacturingOrder", "BillOfMaterials", "ItemDetails", "Resources");
            try
            {
                // FG1 has two active revisions: code00, which is the default, and code01. Bill '1'
                // is for FG1 at code00 with quantity 1 and one line of 2 RM1. The revision
                // descriptions differ from the item name, so the saved description shows which of
                // the two the screen used.
                ClientUser.Rows(company, @"INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"") VALUES ('FG1', 'Cake'), ('RM1', 'Flour');
                    INSERT INTO ""@DORBEFEN_OIDT"" (""Code"", ""Name"", ""U_ItemCode"") VALUES ('FG1', 'FG1', 'FG1');
                    INSERT INTO ""@DORBEFEN_IDT1"" (""Code"", ""LineId"", ""U_Code"", ""U_Description"", ""U_Default"", ""U_Status"") VALUES ('FG1', 1, 'code00', 'Rev 0', 'Y', 'ACT'), ('FG1', 2, 'code01', 'Rev 1', 'N', 'ACT');
                    INSERT INTO ""@DORBEFEN_OBOM"" (""Code"", ""Name"", ""U_ItemCode"", ""U_Revision"", ""U_Quantity"") VALUES ('1', '1', 'FG1', 'code00', 1);
                    INSERT INTO ""@DORBEFEN_BOM1"" (""Code"", ""LineId"", ""U_Sequence"", ""U_ItemCode"", ""U_Revision"", ""U_Quantity"") VALUES ('1', 1, 10, 'RM1', 'code00', 2)");
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_6");
                user.Do("choose", form, "11", "FG1");
                // The revision combo must list both of FG1's revisions, not only the default one
                // the order takes.
                Assert.Equal(2, ((SAPbouiCOM.ComboBox)user.Application.Forms.Item(form).Items.Item("Revision").Specific).ValidValues.Count);
                // Pressing item 1 adds the order, so the rows queried below exist only if the add
                // succeeded.
                user.Do("press", form, "1");

                // Expected values are item FG1, the default revision code00, and the item's name
                // Cake rather than the revision text 'Rev 0'. The bill code is 1, the bill matched
                // by item FG1 and revision code00.
                Assert.Equal("FG1 code00 Cake 1", ClientUser.Rows(company, @"SELECT ""U_ItemCode"", ""U_Revision"", ""U_Description"", ""U_BOMCode"" FROM ""@DORBEFEN_OMOR"""));
                Assert.Equal("1 RM1 2 2", ClientUser.Rows(company, @"SELECT ""U_LineNum"", ""U_ItemCode"", CAST(""U_Quantity"" AS INT), CAST(""U_Result"" AS INT) FROM ""@DORBEFEN_MOR3"""));
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void APickedItemTakesThePropertyLinesOfItsBillsRouting()
        {
            Company company = FreshDatabase.Make("sbo_test_manufacturingorder_bomprops", "ManufacturingOrder", "BillOfMaterials", "ItemDetails", "Resources");
            try
            {
                // Bill 1's default routing is RTG. The bill has two operation property lines, one
                // on RTG (TEMP) and one on routing OTHER (WET), plus one resource property line on
                // RTG (SPEED).
                ClientUser.Rows(company, @"INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"") VALUES ('FG1', 'Cake');
                    INSERT INTO ""@DORBEFEN_OIDT"" (""Code"", ""Name"", ""U_ItemCode"") VALUES ('FG1', 'FG1', 'FG1');
                    INSERT INTO ""@DORBEFEN_IDT1"" (""Code"", ""LineId"", ""U_Code"", ""U_Default"", ""U_Status"") VALUES ('FG1', 1, 'code00', 'Y', 'ACT');
                    INSERT INTO ""@DORBEFEN_OBOM"" (""Code"", ""Name"", ""U_ItemCode"", ""U_Revision"", ""U_Quantity"") VALUES ('1', '1', 'FG1', 'code00', 1);
                    INSERT INTO ""@DORBEFEN_BOM11"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_IsDefault"") VALUES ('1', 1, 'RTG', 'Y');
                    INSERT INTO ""@DORBEFEN_BOM13"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_RtgOprCode"", ""U_OprCode"", ""U_PrpCode"") VALUES ('1', 1, 'RTG', 1, 'CUT', 'TEMP'), ('1', 2, 'OTHER', 1, 'CUT', 'WET');
                    INSERT INTO ""@DORBEFEN_BOM17"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_RtgOprCode"", ""U_OprCode"", ""U_RtOpRscCode"", ""U_PrpCode"") VALUES ('1', 1, 'RTG', 1, 'CUT', 1, 'SPEED')");
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_6");
                user.Do("choose", form, "11", "FG1");
                user.Do("press", form, "1");

                // Only the RTG line reaches the order, because the WET line belongs to routing
                // OTHER; the query therefore yields a single row.
                Assert.Equal("RTG 1 CUT TEMP", ClientUser.Rows(company, @"SELECT ""U_RtgCode"", ""U_RtgOprCode"", ""U_OprCode"", ""U_PrpCode"" FROM ""@DORBEFEN_MOR13"""));
                // The resource property line keeps its operation CUT and resource number 1 when
                // copied.
                Assert.Equal("RTG 1 CUT 1 SPEED", ClientUser.Rows(company, @"SELECT ""U_RtgCode"", ""U_RtgOprCode"", ""U_OprCode"", ""U_RtOpRscCode"", ""U_PrpCode"" FROM ""@DORBEFEN_MOR17"""));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
