// The item costing screen (menu DORBEFEN_CITC, form DORBEFEN_ItmCst), opened behind the licence check: its Update
// Costs button (its item handler, ItemCostingEventHandler) fills each costing line's cost anew from its cost type and
// moves the warehouse's rolled costs with it.
using System.Globalization;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Costing
{
    /// <summary>
    /// Exercises the Update Costs button by pressing it through the client's command runner and
    /// reading the form's data sources afterwards, without saving.
    /// </summary>
    public class ItemCostingUpdateCostsTests
    {
        [Fact]
        public void UpdateCostsTakesTheItemsActualCostIntoTheRolledCosts()
        {
            // Includes CostCategory and ItemDetails alongside the costing modules.
            Company company = FreshDatabase.Make("sbo_test_costing_itc3", "Costing.ItemCosting", "Costing.CostCategory", "ItemDetails", "Configuration", "BillOfMaterials");
            try
            {
                // A moving average item now costing 10, its costing of category 001 taking the actual cost,
                // still at the former 4 with a fixed overhead of 1 in warehouse 01, rolled as such.
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Runs one statement per DoQuery call. The rolled figures in ITC5 are stored as
                // text.
                foreach (string sql in new[]
                {
                    "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"EvalSystem\", \"AvgPrice\") VALUES ('BUY1', 'Bought item', 'A', 10)",
                    "INSERT INTO \"@DORBEFEN_OITC\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_RevCode\", \"U_CostCategoryCode\") VALUES ('C1', 'C1', 'BUY1', 'R1', '001')",
                    "INSERT INTO \"@DORBEFEN_ITC1\" (\"Code\", \"LineId\", \"U_Use\", \"U_WhsCode\", \"U_Type\", \"U_ItemCost\", \"U_FixOH\", \"U_FixOHSubTotal\", \"U_Total\") " +
                        "VALUES ('C1', 1, 'Y', '01', 'AC', 4, 1, 1, 5)",
                    "INSERT INTO \"@DORBEFEN_ITC5\" (\"Code\", \"LineId\", \"U_Use\", \"U_WhsCode\", \"U_ATLMaterial\", \"U_ATLFixOH\", \"U_ATLTotal\", \"U_TCMaterial\", \"U_TCFixOH\", \"U_TCTotal\") " +
                        "VALUES ('C1', 1, 'Y', '01', '4', '1', '5', '4', '1', '5')",
                })
                    rs.DoQuery(sql);

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_CITC").LoadForm();
                var shown = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemCosting) as IItemCosting;
                Assert.True(shown.GetByKey("C1") == 0, shown.ErrorDescription);
                shown.LoadToForm(form);
                form.Mode = Gui.BoFormMode.fm_OK_MODE;

                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                    .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "press", new System.Collections.Generic.List<string> { form.UniqueID, "UpdCstBtn" } });

                Gui.DBDataSources sources = form.DataSources.DBDataSources;
                Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
                // The AC line takes the item's average price of 10 from OITM in place of the
                // former 4.
                Assert.Equal(10.0, double.Parse(sources.Item("@DORBEFEN_ITC1").GetValue("U_ItemCost", 0), CultureInfo.InvariantCulture));
                // 10 plus the unchanged fixed overhead of 1 gives 11.
                Assert.Equal(11.0, double.Parse(sources.Item("@DORBEFEN_ITC1").GetValue("U_Total", 0), CultureInfo.InvariantCulture));
                // The rolled values are text, so they are compared as trimmed strings ("10", not
                // "10.0"). ATLMaterial follows the new cost, and TCTotal follows the new total of
                // 11.
                Assert.Equal("10", sources.Item("@DORBEFEN_ITC5").GetValue("U_ATLMaterial", 0).Trim());
                Assert.Equal("11", sources.Item("@DORBEFEN_ITC5").GetValue("U_TCTotal", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
