// The bill of materials screen (menu DORBEFEN_2, form DORBEFEN_OBOMCode, its form XML) on a database of its
// own with 001's bill of materials object: opened behind the licence check, a bill of materials with one
// component line is added through its data handler and found again in find mode by its item code.
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    public class BillOfMaterialsScreenTests
    {
        const string Database = "sbo_test_bom_screen";

        [Fact]
        public void ABillOfMaterialsAddedOnTheScreenIsFoundAgainByItsItem()
        {
            FreshDatabase.Make(Database, "BillOfMaterials");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
            Assert.Equal("DORBEFEN_OBOMCode", form.TypeEx);
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);

            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OBOM");
            header.SetValue("U_ItemCode", 0, "BOM-CAKE");
            header.SetValue("U_Revision", 0, "R1");
            header.SetValue("U_Quantity", 0, "2");
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM1");
            lines.InsertRecord(0);
            lines.SetValue("U_ItemCode", 0, "FLOUR");
            lines.SetValue("U_Quantity", 0, "3");
            ((Gui.Matrix)form.Items.Item("Items").Specific).LoadFromDataSource();
            form.Items.Item("1").Click();

            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                db.Open();
                using (var read = new NpgsqlCommand(@"SELECT concat_ws(' ', h.""U_ItemCode"", h.""U_Revision"", h.""U_Quantity""::float8, l.""U_ItemCode"", l.""U_Quantity""::float8)
                    FROM ""@DORBEFEN_OBOM"" h JOIN ""@DORBEFEN_BOM1"" l ON l.""Code"" = h.""Code""", db))
                    Assert.Equal("BOM-CAKE R1 2 FLOUR 3", read.ExecuteScalar());
            }

            api.GetApplication().ActivateMenuItem("1281");
            Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, form.Mode);
            ((Gui.EditText)form.Items.Item("7").Specific).Value = "BOM-CAKE";
            form.Items.Item("1").Click();

            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("R1", header.GetValue("U_Revision", 0).Trim());
            var matrix = (Gui.Matrix)form.Items.Item("Items").Specific;
            Assert.Equal(1, matrix.RowCount);
            Assert.Equal("FLOUR", ((Gui.EditText)matrix.Columns.Item("col_1").Cells.Item(1).Specific).Value);
        }
    }
}
