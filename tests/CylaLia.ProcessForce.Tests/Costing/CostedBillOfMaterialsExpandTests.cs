// The costed bill of materials screen of one bill of materials (form DORBEFEN_CostedBOM): a click on
// the code of its "+ RawMaterials" row (item pressed on the grid's itemCode column, as the client
// raises it) opens the group: a row per raw material line under it with the line's costs from the
// item's costing, and the group's marker turns to "-".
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
    public class CostedBillOfMaterialsExpandTests
    {
        [Fact]
        public void ClickOnTheRawMaterialsRowListsTheRawMaterialsWithTheirCosts()
        {
            // Unlike the buttons test, both items get a costing header here, so the raw material
            // CX-RM has its own @DORBEFEN_ITC5 line carrying the costs the expanded row shows.
            Company company = FreshDatabase.Make("sbo_test_costing_cost10", "Costing.ItemCosting", "Costing.CostCategory", "BillOfMaterials", "ItemDetails");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // The statements run in order. The @DORBEFEN_ITC1 and @DORBEFEN_ITC5 lines refer
                // by Code to costing header '1' (CX-FG, revision R1) or '2' (CX-RM, no revision).
                foreach (string sql in new[]
                {
                    "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"InvntryUom\") VALUES ('CX-FG', 'Bread', 'pcs'), ('CX-RM', 'Rye', 'kg')",
                    "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\", \"U_WhsCode\") VALUES ('B1', 'B1', 'CX-FG', 'R1', 2, 'W1')",
                    "INSERT INTO \"@DORBEFEN_BOM1\" (\"Code\", \"LineId\", \"U_ItemCode\", \"U_Revision\", \"U_WhsCode\", \"U_Result\") VALUES ('B1', 1, 'CX-RM', '', 'W1', 4)",
                    "INSERT INTO \"@DORBEFEN_OITC\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_RevCode\", \"U_CostCategoryCode\") VALUES ('1', '1', 'CX-FG', 'R1', '000'), ('2', '2', 'CX-RM', '', '000')",
                    "INSERT INTO \"@DORBEFEN_ITC1\" (\"Code\", \"LineId\", \"U_Use\", \"U_WhsCode\", \"U_FixOHSubTotal\", \"U_VarOHSubTotal\", \"U_Total\") VALUES ('1', 1, 'Y', 'W1', 3, 1.5, 24.5)",
                    "INSERT INTO \"@DORBEFEN_ITC5\" (\"Code\", \"LineId\", \"U_Use\", \"U_WhsCode\", \"U_TCMaterial\", \"U_TCResources\", \"U_TCFixOH\", \"U_TCVarOH\", \"U_TCTotal\") VALUES ('1', 1, 'Y', 'W1', '20', '0', '3', '1.5', '24.5')",
                    "INSERT INTO \"@DORBEFEN_ITC5\" (\"Code\", \"LineId\", \"U_Use\", \"U_WhsCode\", \"U_ATLMaterial\", \"U_ATLFixOH\", \"U_ATLVarOH\") VALUES ('2', 1, 'Y', 'W1', '5', '1', '0.5')",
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
                // Before the click, row 0 is the final product and row 1 is the closed group,
                // marked with +.
                Assert.Equal("+ RawMaterials", rows.GetValue("itemCode", 1));
                // The count before the click lets the test prove that expanding adds exactly one
                // row, matching bill B1's single line.
                int before = rows.Rows.Count;

                // The reflected UserActions.Raise delivers the item-pressed event to column
                // itemCode of row 1, the way a click from the client would arrive.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.UserActions")
                    .GetMethod("Raise", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { form, Gui.BoEventTypes.et_ITEM_PRESSED, false, "data", "itemCode", 1, false, true, null });

                AdminInfo admin = company.GetCompanyService().GetAdminInfo();
                // Totals formats with TotalsAccuracy decimals in the invariant culture, so with
                // accuracy 2 the value 26 becomes 26.00, the text the grid holds.
                string Totals(double v) => v.ToString("F" + admin.TotalsAccuracy, CultureInfo.InvariantCulture);
                Assert.Equal(before + 1, rows.Rows.Count);
                Assert.Equal("- RawMaterials", rows.GetValue("itemCode", 1));
                // The new row lands directly under its group at row 2, and parentCode ties it back
                // to RawMaterials.
                Assert.Equal("CX-RM", rows.GetValue("itemCode", 2));
                Assert.Equal("Rye", rows.GetValue("itemDescr", 2));
                Assert.Equal("RawMaterial", rows.GetValue("type", 2));
                Assert.Equal("RawMaterials", rows.GetValue("parentCode", 2));
                // The price is the raw material's U_ATLMaterial of 5, formatted with PriceAccuracy
                // rather than TotalsAccuracy.
                Assert.Equal((5.0).ToString("F" + admin.PriceAccuracy, CultureInfo.InvariantCulture), rows.GetValue("price", 2));
                // Each cost is the costing value times the line's result of 4, with no division by
                // the bill's quantity of 2: amount 5 × 4 = 20, fixed overhead 1 × 4 = 4, variable
                // overhead 0.5 × 4 = 2.
                Assert.Equal(Totals(20), rows.GetValue("amount", 2));
                Assert.Equal(Totals(4), rows.GetValue("fixOH", 2));
                Assert.Equal(Totals(2), rows.GetValue("varOH", 2));
                // The total is the sum of the three costs: 20 + 4 + 2 = 26.
                Assert.Equal(Totals(26), rows.GetValue("total", 2));
            }
            finally
            {
                // Disconnect in finally releases the connection even when an assert fails.
                company.Disconnect();
            }
        }
    }
}
