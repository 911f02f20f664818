// The costed bill of materials screen of one bill of materials (form DORBEFEN_CostedBOM): expanding
// its routing, the routing's operation and the operation's resource (clicks on their codes) lists the
// resource's times with their costs, read from the view DORBEFEN_CostedBomResourcesCosting that the
// install makes (the bill's resource line and the resource's costing in the cost category).
using System.Globalization;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.Database.Actions;
using CylaLia.ProcessForce.Tests.API;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Costing
{
    public class CostedBillOfMaterialsResourceTests
    {
        /// <summary>
        /// Three nested groups are opened one after another, then the two time rows of the resource
        /// are checked figure by figure.
        /// </summary>
        [Fact]
        public void ExpandingAResourceRowListsItsTimesWithTheirCosts()
        {
            // Besides the costing modules, this database needs operations, resources and routings,
            // because the bill here has a routing and a resource line instead of raw materials.
            Company company = FreshDatabase.Make("sbo_test_view", "Costing.ItemCosting", "Costing.CostCategory", "Costing.ResourceCosting",
                "BillOfMaterials", "ItemDetails", "Operations", "Resources", "Routings");
            try
            {
                // The view is created before any rows exist. A view reads its tables when queried,
                // so the inserts that follow show through it when the screen loads.
                new CreateCostedBomResourcesCostingView().Run();
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Bill B1 makes 2 of CV-FG in batches of 4. Its roll-up default routing RTG1 has
                // operation OP1, which uses resource M1 with setup time 30 and run time 2, one
                // resource and no cycles. The resource's costing in category 000 has four lines,
                // of which only ST (hour rate 20) and RT (hour rate 30, overheads 6 and 3, total
                // 39) are non-zero. The final product's own costing totals are 0.
                foreach (string sql in new[]
                {
                    "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"InvntryUom\") VALUES ('CV-FG', 'Bread', 'pcs')",
                    "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\", \"U_BatchSize\", \"U_WhsCode\") VALUES ('B1', 'B1', 'CV-FG', 'R1', 2, 4, 'W1')",
                    "INSERT INTO \"@DORBEFEN_OITC\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_RevCode\", \"U_CostCategoryCode\") VALUES ('1', '1', 'CV-FG', 'R1', '000')",
                    "INSERT INTO \"@DORBEFEN_ITC1\" (\"Code\", \"LineId\", \"U_Use\", \"U_WhsCode\", \"U_Total\") VALUES ('1', 1, 'Y', 'W1', 0)",
                    "INSERT INTO \"@DORBEFEN_ITC5\" (\"Code\", \"LineId\", \"U_Use\", \"U_WhsCode\", \"U_TCTotal\") VALUES ('1', 1, 'Y', 'W1', '0')",
                    "INSERT INTO \"@DORBEFEN_BOM11\" (\"Code\", \"LineId\", \"U_RtgCode\", \"U_IsRollUpDefault\") VALUES ('B1', 1, 'RTG1', 'Y')",
                    "INSERT INTO \"@DORBEFEN_BOM12\" (\"Code\", \"LineId\", \"U_RtgCode\", \"U_OprCode\", \"U_RtgOprCode\") VALUES ('B1', 1, 'RTG1', 'OP1', 1)",
                    "INSERT INTO \"@DORBEFEN_BOM16\" (\"Code\", \"LineId\", \"U_RtgCode\", \"U_OprCode\", \"U_RtgOprCode\", \"U_RscCode\", \"U_IsDefault\", \"U_SetupRate\", \"U_SetupTime\", \"U_RunRate\", \"U_RunTime\", \"U_HasCycles\", \"U_CycleCap\", \"U_NrOfResources\") " +
                        "VALUES ('B1', 1, 'RTG1', 'OP1', 1, 'M1', 'Y', 'FM', 30, 'FH', 2, 'N', 1, 1)",
                    "INSERT INTO \"@DORBEFEN_ORSC\" (\"Code\", \"Name\", \"U_RscCode\", \"U_RscName\") VALUES ('M1', 'M1', 'M1', 'Oven')",
                    "INSERT INTO \"@DORBEFEN_ORCT\" (\"Code\", \"Name\", \"U_RscCode\", \"U_CostCategoryCode\") VALUES ('C1', 'C1', 'M1', '000')",
                    "INSERT INTO \"@DORBEFEN_RCT1\" (\"Code\", \"LineId\", \"U_CostType\", \"U_HourRate\", \"U_FixOH\", \"U_VarOH\", \"U_Total\") VALUES " +
                        "('C1', 1, 'QT', 0, 0, 0, 0), ('C1', 2, 'ST', 20, 0, 0, 20), ('C1', 3, 'RT', 30, 6, 3, 39), ('C1', 4, 'TT', 0, 0, 0, 0)",
                })
                    rs.DoQuery(sql);

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                var bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                bom.GetByKey("B1");
                // The screen reads its bill from this static field, so it is assigned before
                // LoadForm.
                CostedBillOfMaterialsForm.billOfMaterialsUdo = bom;
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CostedBOMForm").LoadForm();
                Gui.DataTable rows = ((Gui.Grid)form.Items.Item("data").Specific).DataTable;
                // Raise is looked up once and reused for each of the three expansions.
                var raise = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.UserActions")
                    .GetMethod("Raise", BindingFlags.Static | BindingFlags.NonPublic);
                // Click searches the grid on every call, because each expansion inserts rows and
                // shifts the ones below. It stops at the first match and fails the test when no
                // row matches.
                void Click(string code)
                {
                    // Trim removes only leading and trailing spaces, so the spaces between marker
                    // and code must match exactly: one, three and five at the three levels here.
                    for (int i = 0; i < rows.Rows.Count; i++)
                        if (((string)rows.GetValue("itemCode", i)).Trim() == code)
                        {
                            raise.Invoke(null, new object[] { form, Gui.BoEventTypes.et_ITEM_PRESSED, false, "data", "itemCode", i, false, true, null });
                            return;
                        }
                    Assert.Fail("no row " + code);
                }
                // Routing, operation and resource are opened in that order, from the top level
                // down.
                Click("+ RTG1");
                Click("+   OP1");
                Click("+     M1");
                AdminInfo admin = company.GetCompanyService().GetAdminInfo();
                string Price(double v) => v.ToString("F" + admin.PriceAccuracy, CultureInfo.InvariantCulture);
                string Totals(double v) => v.ToString("F" + admin.TotalsAccuracy, CultureInfo.InvariantCulture);
                // After the three expansions, the resource row sits at index 6 with its marker
                // turned to -, and its setup and run rows follow at 7 and 8.
                Assert.Equal("-     M1", rows.GetValue("itemCode", 6));
                // Setup: 30 minutes at 20 an hour for a batch of 4; run: 2 hours at 30 an hour, fixed
                // and variable overheads 6 and 3 an hour, for a batch of 4.
                Assert.Equal("ResourceTime", rows.GetValue("type", 7));
                // The setup costs 0.5 hour × 20 = 10 for the batch, which divided by the batch
                // size of 4 gives 2.5. With no overheads, the total equals the amount.
                Assert.Equal("0:30:00", rows.GetValue("qtyTime", 7));
                Assert.Equal(Price(20), rows.GetValue("price", 7));
                Assert.Equal(Totals(2.5), rows.GetValue("amount", 7));
                Assert.Equal(Totals(2.5), rows.GetValue("total", 7));
                // The run row uses the RT line: amount 2 × 30 / 4 = 15, fixed overhead 2 × 6 / 4 =
                // 3, variable 2 × 3 / 4 = 1.5, total 15 + 3 + 1.5 = 19.5, which is also 2 × 39 /
                // 4.
                Assert.Equal("ResourceTime", rows.GetValue("type", 8));
                Assert.Equal("2:00:00", rows.GetValue("qtyTime", 8));
                Assert.Equal(Price(30), rows.GetValue("price", 8));
                Assert.Equal(Totals(15), rows.GetValue("amount", 8));
                Assert.Equal(Totals(3), rows.GetValue("fixOH", 8));
                Assert.Equal(Totals(1.5), rows.GetValue("varOH", 8));
                Assert.Equal(Totals(19.5), rows.GetValue("total", 8));
                // A count of 9 shows that the two time rows are the last rows in the grid.
                Assert.Equal(9, rows.Rows.Count);
            }
            finally
            {
                // Disconnect in finally releases the connection even when an assert fails.
                company.Disconnect();
            }
        }

        /// <summary>
        /// The second test checks that a run time longer than a day is costed in full.
        /// </summary>
        [Fact]
        public void ARunTimeOfADayOrMoreIsCostedInFull()
        {
            // The data is the same as in the test above, except that the run time is 25 instead of
            // 2.
            Company company = FreshDatabase.Make("sbo_test_view_days", "Costing.ItemCosting", "Costing.CostCategory", "Costing.ResourceCosting",
                "BillOfMaterials", "ItemDetails", "Operations", "Resources", "Routings");
            try
            {
                // The view is created before the inserts; it reads its tables when queried, so the
                // later rows show through it.
                new CreateCostedBomResourcesCostingView().Run();
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                foreach (string sql in new[]
                {
                    "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"InvntryUom\") VALUES ('CV-FG', 'Bread', 'pcs')",
                    "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\", \"U_BatchSize\", \"U_WhsCode\") VALUES ('B1', 'B1', 'CV-FG', 'R1', 2, 4, 'W1')",
                    "INSERT INTO \"@DORBEFEN_OITC\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_RevCode\", \"U_CostCategoryCode\") VALUES ('1', '1', 'CV-FG', 'R1', '000')",
                    "INSERT INTO \"@DORBEFEN_ITC1\" (\"Code\", \"LineId\", \"U_Use\", \"U_WhsCode\", \"U_Total\") VALUES ('1', 1, 'Y', 'W1', 0)",
                    "INSERT INTO \"@DORBEFEN_ITC5\" (\"Code\", \"LineId\", \"U_Use\", \"U_WhsCode\", \"U_TCTotal\") VALUES ('1', 1, 'Y', 'W1', '0')",
                    "INSERT INTO \"@DORBEFEN_BOM11\" (\"Code\", \"LineId\", \"U_RtgCode\", \"U_IsRollUpDefault\") VALUES ('B1', 1, 'RTG1', 'Y')",
                    "INSERT INTO \"@DORBEFEN_BOM12\" (\"Code\", \"LineId\", \"U_RtgCode\", \"U_OprCode\", \"U_RtgOprCode\") VALUES ('B1', 1, 'RTG1', 'OP1', 1)",
                    "INSERT INTO \"@DORBEFEN_BOM16\" (\"Code\", \"LineId\", \"U_RtgCode\", \"U_OprCode\", \"U_RtgOprCode\", \"U_RscCode\", \"U_IsDefault\", \"U_SetupRate\", \"U_SetupTime\", \"U_RunRate\", \"U_RunTime\", \"U_HasCycles\", \"U_CycleCap\", \"U_NrOfResources\") " +
                        "VALUES ('B1', 1, 'RTG1', 'OP1', 1, 'M1', 'Y', 'FM', 30, 'FH', 25, 'N', 1, 1)",
                    "INSERT INTO \"@DORBEFEN_ORSC\" (\"Code\", \"Name\", \"U_RscCode\", \"U_RscName\") VALUES ('M1', 'M1', 'M1', 'Oven')",
                    "INSERT INTO \"@DORBEFEN_ORCT\" (\"Code\", \"Name\", \"U_RscCode\", \"U_CostCategoryCode\") VALUES ('C1', 'C1', 'M1', '000')",
                    "INSERT INTO \"@DORBEFEN_RCT1\" (\"Code\", \"LineId\", \"U_CostType\", \"U_HourRate\", \"U_FixOH\", \"U_VarOH\", \"U_Total\") VALUES " +
                        "('C1', 1, 'QT', 0, 0, 0, 0), ('C1', 2, 'ST', 20, 0, 0, 20), ('C1', 3, 'RT', 30, 6, 3, 39), ('C1', 4, 'TT', 0, 0, 0, 0)",
                })
                    rs.DoQuery(sql);

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                ConnectionHolder.Application = api.GetApplication();
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                var bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                bom.GetByKey("B1");
                CostedBillOfMaterialsForm.billOfMaterialsUdo = bom;
                // The screen reads the bill assigned to the static field just above.
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CostedBOMForm").LoadForm();
                Gui.DataTable rows = ((Gui.Grid)form.Items.Item("data").Specific).DataTable;
                var raise = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.UserActions")
                    .GetMethod("Raise", BindingFlags.Static | BindingFlags.NonPublic);
                // Unlike Click above, a code without a matching row is passed over here without
                // failing. break leaves only the inner loop, so the next code is searched from the
                // top row.
                foreach (string code in new[] { "+ RTG1", "+   OP1", "+     M1" })
                    for (int i = 0; i < rows.Rows.Count; i++)
                        if (((string)rows.GetValue("itemCode", i)).Trim() == code)
                        {
                            raise.Invoke(null, new object[] { form, Gui.BoEventTypes.et_ITEM_PRESSED, false, "data", "itemCode", i, false, true, null });
                            break;
                        }
                // Totals asks the company for its admin info on every call.
                string Totals(double v) => v.ToString("F" + company.GetCompanyService().GetAdminInfo().TotalsAccuracy, CultureInfo.InvariantCulture);
                // Run: 25 hours at 30 an hour, fixed and variable overheads 6 and 3 an hour, for a
                // batch of 4.
                Assert.Equal("ResourceTime", rows.GetValue("type", 8));
                // The run amount is 25 × 30 / 4 = 187.5; a time cut back to under a day, such as 1
                // hour, would give 30 / 4 = 7.5 instead.
                Assert.Equal(Totals(187.5), rows.GetValue("amount", 8));
                // The total is 25 × 39 / 4 = 243.75, which is the amount 187.5 plus overheads 25 ×
                // 6 / 4 = 37.5 and 25 × 3 / 4 = 18.75.
                Assert.Equal(Totals(243.75), rows.GetValue("total", 8));
            }
            finally
            {
                // Disconnect in finally releases the connection even when an assert fails.
                company.Disconnect();
            }
        }
    }
}
