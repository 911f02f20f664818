// The bill of materials screen (menu DORBEFEN_2) on a database of its own: the bin list of a component line with a
// warehouse opens the data selector with that warehouse's bins only, and the bin picked there is the line's bin.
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

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    public class BillOfMaterialsBinPickTests
    {
        [Fact]
        public void TheBinListOfALineOffersItsWarehousesBinsAndThePickIsTheLinesBin()
        {
            // The fresh database gets a second warehouse 02 with bin 02-B1, and warehouse 01 gets
            // bins 01-A1 and 01-A2. Of the three bins added, the selector for warehouse 01 should
            // offer two.
            Company company = FreshDatabase.Make("sbo_test_billofmaterials_bin", "BillOfMaterials");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\") VALUES ('02', 'South'); " +
                "INSERT INTO \"OBIN\" (\"AbsEntry\", \"BinCode\", \"WhsCode\") VALUES (5, '02-B1', '02'), (7, '01-A1', '01'), (8, '01-A2', '01')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM1");
            // A single component line in warehouse 01 is written straight into the lines data
            // source and then loaded into the Items matrix.
            lines.InsertRecord(0);
            lines.SetValue("U_ItemCode", 0, "FLOUR");
            lines.SetValue("U_WhsCode", 0, "01");
            ((Gui.Matrix)form.Items.Item("Items").Specific).LoadFromDataSource();

            // Chooses on the bin column of row 1 of Items, where rows count from 1; this should
            // make the data selector the active form.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "Items", "col_bin", "1", "x" } });
            Gui.Form selector = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
            // Two grid rows means only warehouse 01's bins, 01-A1 and 01-A2, are offered.
            Assert.Equal(2, ((Gui.Grid)selector.Items.Item("grid").Specific).Rows.Count);
            // Grid row 1 is picked and confirmed with selectBtn. The expected bin 01-A2 shows that
            // this row index picks the second of the two bins.
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "1" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });

            Assert.Equal("01-A2", lines.GetValue("U_BinCode", 0).Trim());
            company.Disconnect();
        }
    }
}
