/*
 * Builds a fresh database holding bill 1 for FG1, with quantity 2 and one line of RM1 quantity 4.
 * It picks FG1 on a new order, types a second line RM2 quantity 3, then changes the order's
 * quantity to 4 before adding. Both lines are read back to check their planned results.
 */
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// The manufacturing order screen (menu DORBEFEN_6): a component line typed on an order of a bill is planned as the
    /// bill's lines are, its quantity per the bill's quantity times the order's quantity, and follows the order's quantity.
    /// </summary>
    public class ManufacturingOrderTypedLineTests
    {
        [Fact]
        public void ATypedLineIsPlannedForTheOrdersQuantity()
        {
            Company company = FreshDatabase.Make("sbo_test_manufacturingorder_typedline", "ManufacturingOrder", "BillOfMaterials", "ItemDetails", "Resources");
            try
            {
                ClientUser.Rows(company, @"INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"") VALUES ('FG1', 'Cake'), ('RM1', 'Flour'), ('RM2', 'Sugar');
                    INSERT INTO ""@DORBEFEN_OIDT"" (""Code"", ""Name"", ""U_ItemCode"") VALUES ('FG1', 'FG1', 'FG1');
                    INSERT INTO ""@DORBEFEN_IDT1"" (""Code"", ""LineId"", ""U_Code"", ""U_Description"", ""U_Default"", ""U_Status"") VALUES ('FG1', 1, 'code00', 'Rev 0', 'Y', 'ACT');
                    INSERT INTO ""@DORBEFEN_OBOM"" (""Code"", ""Name"", ""U_ItemCode"", ""U_Revision"", ""U_Quantity"") VALUES ('1', '1', 'FG1', 'code00', 2);
                    INSERT INTO ""@DORBEFEN_BOM1"" (""Code"", ""LineId"", ""U_Sequence"", ""U_ItemCode"", ""U_Revision"", ""U_Quantity"") VALUES ('1', 1, 10, 'RM1', 'code00', 4)");
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_6");
                user.Do("choose", form, "11", "FG1");
                // The right-click on row 1 and menu 1292 give row 2, where RM2 is chosen and its
                // quantity typed.
                user.Do("rclick", form, "Items", "col_1", "1");
                user.Do("menu", "1292");
                user.Do("choose", form, "Items", "col_1", "2", "RM2");
                user.Do("cell", form, "Items", "Qty", "2", "3");
                // The order's quantity is changed after the lines exist, so the stored results
                // must follow it.
                user.Do("set", form, "Quantity", "4");
                user.Do("press", form, "1");

                // Each result is the line quantity divided by the bill quantity 2, times the order
                // quantity 4: RM1 gives 4 / 2 × 4 = 8 and RM2 gives 3 / 2 × 4 = 6.
                Assert.Equal("1 RM1 4 8 | 2 RM2 3 6", ClientUser.Rows(company, @"SELECT ""U_LineNum"", ""U_ItemCode"", CAST(""U_Quantity"" AS INT), CAST(""U_Result"" AS INT) FROM ""@DORBEFEN_MOR3"" ORDER BY ""U_LineNum"""));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
