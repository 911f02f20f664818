// The bill of materials screen's data handler refuses a bill whose item comes back below it: FG1 with the component
// SF1, whose own bill has FG1, is not added and the screen says why; with another component it is added.
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    /// <summary>
    /// A single database serves both halves: the first add is refused, then the same open form,
    /// with its line changed, is added.
    /// </summary>
    public class BillOfMaterialsLoopTests
    {
        [Fact]
        public void ABillWhoseItemIsInTheBillOfItsComponentIsRefusedAndOneWithoutALoopIsAdded()
        {
            // Bill B-SF1 is for SF1 and lists FG1 as a component, so a new bill for FG1 with the
            // component SF1 would close a loop.
            Company company = FreshDatabase.Make("sbo_test_bom_loop", "BillOfMaterials");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('B-SF1', 'B-SF1', 'SF1');" +
                "INSERT INTO \"@DORBEFEN_BOM1\" (\"Code\", \"LineId\", \"U_ItemCode\") VALUES ('B-SF1', 1, 'FG1')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
            // The new bill is for FG1; its only line, SF1, is set through the data source and then
            // loaded into the Items matrix.
            form.DataSources.DBDataSources.Item("@DORBEFEN_OBOM").SetValue("U_ItemCode", 0, "FG1");
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM1");
            lines.InsertRecord(0);
            lines.SetValue("U_ItemCode", 0, "SF1");
            ((Gui.Matrix)form.Items.Item("Items").Specific).LoadFromDataSource();
            // The client's internal static Out writer is replaced by a StringWriter only around
            // the click, so the status message can be read, and is then set back to the console.
            PropertyInfo output = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Client").GetProperty("Out", BindingFlags.Static | BindingFlags.NonPublic);
            var log = new System.IO.StringWriter();
            output.SetValue(null, log);
            form.Items.Item("1").Click();
            output.SetValue(null, System.Console.Out);
            Assert.Contains("STATUS error: The item FG1 is already used in a bill of materials of SF1", log.ToString());
            // Beyond the message, the database must hold no bill for FG1.
            rs.DoQuery("SELECT COUNT(*) FROM \"@DORBEFEN_OBOM\" WHERE \"U_ItemCode\" = 'FG1'");
            Assert.Equal(0L, System.Convert.ToInt64(rs.Fields.Item(0).Value));

            // RM1 has no bill of its own here, so no loop exists, and the same click on the same
            // form adds the bill; the count becomes 1.
            lines.SetValue("U_ItemCode", 0, "RM1");
            ((Gui.Matrix)form.Items.Item("Items").Specific).LoadFromDataSource();
            form.Items.Item("1").Click();
            rs.DoQuery("SELECT COUNT(*) FROM \"@DORBEFEN_OBOM\" WHERE \"U_ItemCode\" = 'FG1'");
            Assert.Equal(1L, System.Convert.ToInt64(rs.Fields.Item(0).Value));
            form.Close();
            company.Disconnect();
        }
    }
}
