// The add-on's MRP selection criteria screen (DORBEFEN_MrpSelCrt): OK reads the scenario's open
// recommendations of the MRP run (@DORBEFEN_OMRC) and opens the order recommendation screen with them,
// which its list (matrix 3, bound to the data table the transfer fills) shows. Manufacturing orders
// are listed whatever the vendor range, in the item group asked, priced at the item's rolled cost.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.SapMrp
{
    public class MrpSelectionCriteriaTransferTests
    {
        [Fact]
        public void OkOpensTheOrderRecommendationsWithTheScenariosOpenRows()
        {
            Company company = FreshDatabase.Make("sbo_test_sapmrp_mrpsel2", "MRP.MRPOrderRecomendation", "Scenario", "ItemDetails", "Configuration", "OrderRecommendation", "Costing.ItemCosting");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('MRP-ITEM', 'Bought item')");
            rs.DoQuery("INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\", \"CardType\") VALUES ('V-MRP', 'Vendor', 'S')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OSCE\" (\"Code\", \"Name\", \"U_StartDate\", \"U_EndDate\") VALUES ('SC1', 'Scenario 1', '2026-01-01', '2026-03-31')");
            // Recommendations 1, 2 and 4 belong to scenario SC1, and 3 belongs to SC2. Rows 1 to 3
            // are type 22 with vendor V-MRP. Row 4 is a manufacturing order with no vendor,
            // quantity 3 and nothing open.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OMRC\" (\"Code\", \"Name\", \"U_ScenarioCode\", \"U_DocumentType\", \"U_ItemCode\", \"U_CardCode\", \"U_DueDate\", \"U_WhsCode\", \"U_InvntQty\", \"U_OpenInvntQty\", \"U_Opened\") VALUES " +
                "('1', '1', 'SC1', '22', 'MRP-ITEM', 'V-MRP', '2026-02-01', '01', 10, 4, 'P'), ('2', '2', 'SC1', '22', 'MRP-ITEM', 'V-MRP', '2026-02-02', '01', 5, 5, 'C'), ('3', '3', 'SC2', '22', 'MRP-ITEM', 'V-MRP', '2026-02-03', '01', 7, 0, 'A'), " +
                "('4', '4', 'SC1', 'DORBEFEN_ManufacOrd', 'MRP-ITEM', '', '2026-02-04', '01', 3, 0, 'P')");
            // The item's cost has two warehouse lines: 02 with use Y and total 9, and 01 with use
            // N and total 2.5.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OITC\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_RevCode\", \"U_CostCategoryCode\") VALUES ('C1', 'C1', 'MRP-ITEM', '', '000')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_ITC5\" (\"Code\", \"LineId\", \"U_WhsCode\", \"U_Use\", \"U_TCTotal\") VALUES ('C1', 1, '02', 'Y', '9'), ('C1', 2, '01', 'N', '2.5')");

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            // Every status message is kept with its type in front. The check below fails only on
            // smt_Error ones but shows all of them.
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MrpSelCrit").LoadForm();
            Gui.UserDataSources sources = form.DataSources.UserDataSources;
            // The first run asks for scenario SC1 and all order types, with no ranges.
            sources.Item("Scenario").ValueEx = "SC1";
            sources.Item("OrderType").ValueEx = "All";
            form.Items.Item("1").Click();

            Assert.True(messages.TrueForAll(m => !m.StartsWith("smt_Error")), string.Join(" | ", messages));
            // Last takes the newest recommendation form, since each OK opens another one.
            Gui.Form recommendations = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_OrdRec");
            Gui.DataTable rows = recommendations.DataSources.DataTables.Item("OrdRecDT");
            // SC1 has three recommendations, yet exactly two rows must come back. The first is
            // recommendation 1, with item MRP-ITEM, vendor V-MRP and NewMrpQty 6, which is its 10
            // inventory less 4 open.
            Assert.Equal(2, rows.Rows.Count);
            Assert.Equal("1", rows.GetValue("RecId", 0).ToString());
            Assert.Equal("MRP-ITEM", rows.GetValue("7", 0).ToString());
            Assert.Equal("V-MRP", rows.GetValue("12", 0).ToString());
            Assert.Equal(6.0, System.Convert.ToDouble(rows.GetValue("NewMrpQty", 0)));
            // The matrix must show the same two rows; its cells are compared untrimmed.
            var list = (Gui.Matrix)recommendations.Items.Item("3").Specific;
            Assert.Equal(2, list.RowCount);
            Assert.Equal("MRP-ITEM", ((Gui.EditText)list.Columns.Item("7").Cells.Item(1).Specific).Value);

            recommendations.Close();
            // The first recommendation form is closed and a new criteria form is loaded for the
            // second run.
            form = FormDispatcher.Dispatch("DORBEFEN_MrpSelCrit").LoadForm();
            sources = form.DataSources.UserDataSources;
            sources.Item("Scenario").ValueEx = "SC1";
            sources.Item("OrderType").ValueEx = "DORBEFEN_ManufacOrd";
            // The vendor range starts at V-ZZZ, past V-MRP, and recommendation 4 has no vendor,
            // yet it must still be listed; item group 100 is also asked for.
            sources.Item("VendorFrom").ValueEx = "V-ZZZ";
            sources.Item("ItemGrp").ValueEx = "100";
            form.Items.Item("1").Click();
            rows = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_OrdRec").DataSources.DataTables.Item("OrdRecDT");
            Assert.Equal(1, rows.Rows.Count);
            // Only recommendation 4 comes back, priced 2.50 USD. That is the total on warehouse
            // 01, the recommendation's own warehouse, even though that line's use is N and the
            // line marked Y belongs to 02.
            Assert.Equal("4 2.50 USD", rows.GetValue("RecId", 0) + " " + rows.GetValue("UnitPrice", 0));
        }
    }
}
