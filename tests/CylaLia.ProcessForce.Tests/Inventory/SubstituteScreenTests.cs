using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Inventory
{
    /// <summary>
    /// The substitutes screen (menu DORBEFEN_Substitute) on a database of its own with 001's substitute
    /// object: add mode puts the cursor into the code box, an entry added under a code typed there is
    /// saved with a substitute line typed into its revisions matrix, and find mode finds it again by
    /// that code with the line, its BOM configuration grid emptied and locked until a revision is chosen.
    /// </summary>
    public class SubstituteScreenTests
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_substitute_screen";

        [Fact]
        public void AnEntryAddedUnderItsCodeIsSavedAndFoundAgain()
        {
            FreshDatabase.Make("sbo_test_substitute_screen", "Substitute");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_Substitute").LoadForm();
            application.ActivateMenuItem("1282");
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            Assert.Equal("CodeTbx", form.ActiveItem);
            ((Gui.EditText)form.Items.Item("CodeTbx").Specific).Value = "SUBITEM";
            var lines = (Gui.Matrix)form.Items.Item("DORBEFEN_SIT1").Specific;
            lines.AddRow();
            ((Gui.EditText)lines.Columns.Item("ItemRev").Cells.Item(1).Specific).Value = "R1";
            ((Gui.EditText)lines.Columns.Item("SItemCode").Cells.Item(1).Specific).Value = "ALTITEM";
            ((Gui.EditText)lines.Columns.Item("Ratio").Cells.Item(1).Specific).Value = "2";
            form.Items.Item("1").Click();

            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var read = new NpgsqlCommand(@"SELECT count(*) FROM ""@DORBEFEN_OSIT"" WHERE ""Code"" = 'SUBITEM'", db))
                    Assert.Equal(1L, read.ExecuteScalar());
                using (var read = new NpgsqlCommand(@"SELECT string_agg(concat_ws(' ', ""U_Revision"", ""U_SItemCode"", ""U_Ratio""::float8), ', ') FROM ""@DORBEFEN_SIT1"" WHERE ""Code"" = 'SUBITEM'", db))
                    Assert.Equal("R1 ALTITEM 2", read.ExecuteScalar());
            }

            application.ActivateMenuItem("1281");
            Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, form.Mode);
            ((Gui.EditText)form.Items.Item("CodeTbx").Specific).Value = "SUBITEM";
            form.Items.Item("1").Click();

            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("SUBITEM", form.DataSources.DBDataSources.Item("@DORBEFEN_OSIT").GetValue("Code", 0).Trim());
            Assert.Equal(1, lines.RowCount);
            Assert.Equal("ALTITEM", ((Gui.EditText)lines.Columns.Item("SItemCode").Cells.Item(1).Specific).Value);
            // Its BOM configurations wait for a revision to be chosen: the grid is emptied and locked.
            Assert.Equal(0, ((Gui.Matrix)form.Items.Item("DataMtx").Specific).RowCount);
            Assert.False(form.Items.Item("DataMtx").Enabled);
        }
    }
}
