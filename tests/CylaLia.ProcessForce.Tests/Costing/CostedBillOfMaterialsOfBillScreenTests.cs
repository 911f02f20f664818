// The costed bill of materials screen of one bill of materials (menu DORBEFEN_CostedBOMForm, form
// DORBEFEN_CostedBOM), opened behind the licence check with the bill of materials its opener hands
// over: it shows the bill's item and its cost totals from the item's costing, and its rows: the final
// product with its costing details' overheads and total, then the raw materials' costs at this level
// scaled by each line's share of the bill's quantity.
using System.Globalization;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.Tests.API;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Costing
{
    public class CostedBillOfMaterialsOfBillScreenTests
    {
        [Fact]
        public void ShowsTheFinalProductAndTheRawMaterialsCostsFromTheItemCostings()
        {
            // The data is the same as in the expand test: a bill for 2 of CB-FG whose single line
            // uses 4 of CB-RM, with costings for both items in cost category 000 and warehouse W1.
            Company company = FreshDatabase.Make("sbo_test_costing_cost8", "Costing.ItemCosting", "Costing.CostCategory", "BillOfMaterials", "ItemDetails");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                foreach (string sql in new[]
                {
                    "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"InvntryUom\") VALUES ('CB-FG', 'Cake', 'pcs'), ('CB-RM', 'Flour', 'kg')",
                    "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\", \"U_WhsCode\") VALUES ('B1', 'B1', 'CB-FG', 'R1', 2, 'W1')",
                    "INSERT INTO \"@DORBEFEN_BOM1\" (\"Code\", \"LineId\", \"U_ItemCode\", \"U_Revision\", \"U_WhsCode\", \"U_Result\") VALUES ('B1', 1, 'CB-RM', '', 'W1', 4)",
                    "INSERT INTO \"@DORBEFEN_OITC\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_RevCode\", \"U_CostCategoryCode\") VALUES ('1', '1', 'CB-FG', 'R1', '000'), ('2', '2', 'CB-RM', '', '000')",
                    "INSERT INTO \"@DORBEFEN_ITC1\" (\"Code\", \"LineId\", \"U_Use\", \"U_WhsCode\", \"U_FixOHSubTotal\", \"U_VarOHSubTotal\", \"U_Total\") VALUES ('1', 1, 'Y', 'W1', 3, 1.5, 24.5)",
                    "INSERT INTO \"@DORBEFEN_ITC5\" (\"Code\", \"LineId\", \"U_Use\", \"U_WhsCode\", \"U_TCMaterial\", \"U_TCResources\", \"U_TCFixOH\", \"U_TCVarOH\", \"U_TCTotal\") VALUES ('1', 1, 'Y', 'W1', '20', '0', '3', '1.5', '24.5')",
                    "INSERT INTO \"@DORBEFEN_ITC5\" (\"Code\", \"LineId\", \"U_Use\", \"U_WhsCode\", \"U_ATLMaterial\", \"U_ATLFixOH\", \"U_ATLVarOH\") VALUES ('2', 1, 'Y', 'W1', '5', '1', '0.5')",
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
                // The screen reads its bill from this static field, so it is assigned before the
                // form is dispatched and loaded.
                CostedBillOfMaterialsForm.billOfMaterialsUdo = bom;
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CostedBOMForm").LoadForm();

                // Expected strings are formatted with the company's own accuracy settings, so the
                // asserts hold whatever decimals the company uses.
                AdminInfo admin = company.GetCompanyService().GetAdminInfo();
                string Totals(double v) => v.ToString("F" + admin.TotalsAccuracy, CultureInfo.InvariantCulture);
                Assert.Equal("DORBEFEN_CostedBOM", form.TypeEx);
                // itm holds the bill's item code. TCMat shows the final product's U_TCMaterial of
                // 20, and Total shows 24.5.
                Assert.Equal("CB-FG", form.DataSources.UserDataSources.Item("itm").ValueEx);
                Assert.Equal(Totals(20), form.DataSources.UserDataSources.Item("TCMat").ValueEx);
                Assert.Equal(Totals(24.5), form.DataSources.UserDataSources.Item("Total").ValueEx);
                // TCTotal, at price accuracy, equals the total over the bill's quantity: 24.5 / 2
                // = 12.25.
                Assert.Equal((12.25).ToString("F" + admin.PriceAccuracy, CultureInfo.InvariantCulture), form.DataSources.UserDataSources.Item("TCTotal").ValueEx);

                Gui.DataTable rows = ((Gui.Grid)form.Items.Item("data").Specific).DataTable;
                // Row 0 is the final product, with fixed and variable overheads 3 and 1.5 and
                // total 24.5 from its @DORBEFEN_ITC1 line.
                Assert.Equal("CB-FG", rows.GetValue("itemCode", 0));
                Assert.Equal("Cake", rows.GetValue("itemDescr", 0));
                Assert.Equal("FinalProduct", rows.GetValue("type", 0));
                Assert.Equal(Totals(3), rows.GetValue("fixOH", 0));
                Assert.Equal(Totals(1.5), rows.GetValue("varOH", 0));
                Assert.Equal(Totals(24.5), rows.GetValue("total", 0));
                // The group row scales the raw material's costs by result 4 / quantity 2 = 2:
                // amount 5 × 2 = 10, fixed overhead 1 × 2 = 2, variable 0.5 × 2 = 1, total 10 + 2
                // + 1 = 13.
                Assert.Equal("+ RawMaterials", rows.GetValue("itemCode", 1));
                Assert.Equal(Totals(10), rows.GetValue("amount", 1));
                Assert.Equal(Totals(2), rows.GetValue("fixOH", 1));
                Assert.Equal(Totals(1), rows.GetValue("varOH", 1));
                Assert.Equal(Totals(13), rows.GetValue("total", 1));
            }
            finally
            {
                // Disconnect in finally releases the connection even when an assert fails.
                company.Disconnect();
            }
        }
    }
}
