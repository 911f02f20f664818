// The forecast screen: a row's branch list opens the company's active branches in the data selector (the
// standard list stays shut), and the branch picked there becomes the row's branch.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Mrp
{
    public class ForecastBranchPickTests
    {
        [Fact]
        public void TheBranchPickedInTheDataSelectorBecomesTheRowsBranch()
        {
            // The fresh database holds only the forecast, item details and configuration tables.
            Company company = FreshDatabase.Make("sbo_test_mrp_fcbranch", "MRP.Forecast", "ItemDetails", "Configuration");
            try
            {
                ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                    "INSERT INTO \"OBPL\" (\"BPLId\", \"BPLName\", \"DflWhs\") VALUES (1, 'Main', '01'), (2, 'North', '02')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_Forecast").LoadForm();
                Gui.DataTable rows = form.DataSources.DataTables.Item("Rows");
                // One data table row with an item code is loaded into the matrix, so that matrix
                // row 1 exists before the branch cell is chosen.
                rows.Rows.Add(1);
                rows.SetValue("ItemCode", 0, "FC-ITEM");
                ((Gui.Matrix)form.Items.Item("RowsMtx").Specific).LoadFromDataSource();
                // The chosen value "x" does not become the branch. The branch comes only from the
                // selector that this action opens.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "RowsMtx", "BranchCode", "1", "x" } });
                Gui.Form selector = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                Assert.Equal("North", selector.DataSources.DataTables.Item("dataTable").GetValue("BranchName", 1));
                // Grid row 1, North, is pressed and then selectBtn, which writes the pick back to
                // the forecast row.
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "1" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });

                // Matrix row 1 is data table row 0. It gets BPLId 2, not the branch name.
                Assert.Equal("2", rows.GetValue("BranchCode", 0).ToString());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
