// The substitutes screen: a revision line's BOM configuration list offers only the bills of materials that
// take the item's revision as a component, and the one picked fills the configuration row.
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

namespace CylaLia.ProcessForce.Tests.Inventory
{
    /// <summary>
    /// Seeds bills B1 and B2 at revision code00, but only B1 has a line taking SUBITEM at R1.
    /// Choosing each of them in the configuration grid then shows which one the list accepts.
    /// </summary>
    public class SubstituteBomPickTests
    {
        [Fact]
        public void OnlyABomTakingTheRevisionCanBePicked()
        {
            Company company = FreshDatabase.Make("sbo_test_inventory_subbom", "Substitute", "BillOfMaterials");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\") VALUES ('B1', 'B1', 'B1', 'code00'), ('B2', 'B2', 'B2', 'code00')");
                // This single component line is the only link between SUBITEM R1 and any bill, and
                // B2 has none.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_BOM1\" (\"Code\", \"LineId\", \"U_ItemCode\", \"U_Revision\") VALUES ('B1', 1, 'SUBITEM', 'R1')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_Substitute").LoadForm();
                // Add mode, with the code typed straight into CodeTbx rather than chosen from a
                // list.
                application.ActivateMenuItem("1282");
                ((Gui.EditText)form.Items.Item("CodeTbx").Specific).Value = "SUBITEM";
                var lines = (Gui.Matrix)form.Items.Item("DORBEFEN_SIT1").Specific;
                // Two revision rows, R1 and R2. FlushToDataSource copies the typed cells into the
                // data source before row 1, the R1 line, is selected.
                lines.AddRow(2);
                ((Gui.EditText)lines.Columns.Item("ItemRev").Cells.Item(1).Specific).Value = "R1";
                ((Gui.EditText)lines.Columns.Item("ItemRev").Cells.Item(2).Specific).Value = "R2";
                lines.FlushToDataSource();
                lines.SelectRow(1, true, false);
                Gui.DataTable data = form.DataSources.DataTables.Item("Data");
                // The Data table gets one row and DataMtx is reloaded from it, so that row 1
                // exists for the choose commands to target.
                data.Rows.Add(1);
                ((Gui.Matrix)form.Items.Item("DataMtx").Specific).LoadFromDataSource();

                // Choosing B2 leaves BomCode in row 0 empty because B2 has no R1 line for SUBITEM.
                // Choosing B1 afterwards fills it.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "DataMtx", "BomCode", "1", "B2" } });
                Assert.Equal("", data.GetValue("BomCode", 0).ToString());
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "DataMtx", "BomCode", "1", "B1" } });
                Assert.Equal("B1", data.GetValue("BomCode", 0).ToString());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
