using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// The manufacturing order screen (menu DORBEFEN_6): an order made from its item's bill holds, when added and again when
    /// updated with another quantity, its material lines' planned quantities, its operations' results and its resource lines'
    /// quantities, planned quantities and time totals (a machine and a labour line of one operation take all of it, as does
    /// the labour line of an operation without machines, its run counted in whole cycles).
    /// </summary>
    public class ManufacturingOrderPlannedQuantitiesTests
    {
        [Fact]
        public void AnOrderSavedHoldsItsPlannedQuantitiesAndTimes()
        {
            Company company = FreshDatabase.Make("sbo_test_manufacturingorder_planned", "ManufacturingOrder", "BillOfMaterials", "ItemDetails", "Resources");
            try
            {
                ClientUser.Rows(company, @"INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"") VALUES ('FG', 'Cake'), ('RM', 'Flour');
                    INSERT INTO ""@DORBEFEN_OIDT"" (""Code"", ""Name"", ""U_ItemCode"") VALUES ('FG', 'FG', 'FG');
                    INSERT INTO ""@DORBEFEN_IDT1"" (""Code"", ""LineId"", ""U_Code"", ""U_Default"", ""U_Status"") VALUES ('FG', 1, 'code00', 'Y', 'ACT');
                    INSERT INTO ""@DORBEFEN_OBOM"" (""Code"", ""Name"", ""U_ItemCode"", ""U_Revision"", ""U_Quantity"") VALUES ('1', '1', 'FG', 'code00', 1);
                    INSERT INTO ""@DORBEFEN_BOM1"" (""Code"", ""LineId"", ""U_ItemCode"", ""U_Quantity"") VALUES ('1', 1, 'RM', 2);
                    INSERT INTO ""@DORBEFEN_BOM11"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_IsDefault"") VALUES ('1', 1, 'RTG', 'Y');
                    INSERT INTO ""@DORBEFEN_BOM12"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_OprCode"", ""U_RtgOprCode"") VALUES ('1', 1, 'RTG', 'BAKE', 1), ('1', 2, 'RTG', 'PACK', 2);
                    INSERT INTO ""@DORBEFEN_BOM16"" (""Code"", ""LineId"", ""U_RtgCode"", ""U_OprCode"", ""U_RtgOprCode"", ""U_RtgOprRscCode"", ""U_RscCode"", ""U_RscType"",
                        ""U_SetupTime"", ""U_SetupRate"", ""U_RunTime"", ""U_RunRate"", ""U_HasCycles"", ""U_CycleCap"") VALUES
                    ('1', 1, 'RTG', 'BAKE', 1, 1, 'OVEN', 'M', 1, 'FM', 2, 'MPP', 'N', 1), ('1', 2, 'RTG', 'BAKE', 1, 2, 'BAKER', 'L', 0, 'FM', 3, 'MPP', 'N', 1),
                    ('1', 3, 'RTG', 'PACK', 2, 1, 'PACKER', 'L', 0, 'FM', 1, 'FH', 'Y', 4)");
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_6");
                user.Do("choose", form, "11", "FG");
                user.Do("set", form, "Quantity", "10");
                user.Do("press", form, "1");
                string Saved() => ClientUser.Rows(company, @"SELECT CAST(""U_PlannedQty"" AS INT) FROM ""@DORBEFEN_MOR3"" UNION ALL SELECT CAST(""U_Result"" AS INT) FROM ""@DORBEFEN_MOR12""")
                    + " / " + ClientUser.Rows(company, @"SELECT ""U_RscCode"", CAST(""U_Qty"" AS INT), CAST(""U_PlannedQty"" AS INT), ""U_SetupTotal"", ""U_RunTotal"" FROM ""@DORBEFEN_MOR16"" ORDER BY ""LineId""");
                Assert.Equal("20 | 10 | 10 / OVEN 10 10 60 1200 | BAKER 10 10 0 1800 | PACKER 10 10 0 10800", Saved());
                user.Do("menu", "1281", form);
                user.Do("set", form, "docEntry", "1");
                user.Do("press", form, "1");
                user.Do("set", form, "Quantity", "5");
                user.Do("press", form, "1");

                Assert.Equal("10 | 5 | 5 / OVEN 5 5 60 600 | BAKER 5 5 0 900 | PACKER 5 5 0 7200", Saved());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
