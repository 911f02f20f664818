// The shop floor terminal settings screen: the multiple resources view picked in its list (the views of the
// MO360 plug-in, @CT_GR_OSVW) goes into the settings' field, the screen asks to be saved, and Update keeps it.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Rest
{
    public class PDCSettingsMultipleResourcesViewTests
    {
        const string Database = "sbo_test_rest_mltrsc";

        [Fact]
        public void TheViewPickedInTheListIsSavedWithTheSettings()
        {
            FreshDatabase.Make(Database, "PDCSettings");
            // One batch creates the view table itself, fills it with V1 and V2, and adds settings
            // row '1' already holding V1, so reading V2 later shows the pick replaced the stored
            // value.
            Sql(@"CREATE TABLE ""@CT_GR_OSVW"" (""Code"" VARCHAR(50) PRIMARY KEY, ""Name"" VARCHAR(100));
                INSERT INTO ""@CT_GR_OSVW"" VALUES ('V1', 'Welding'), ('V2', 'Assembly');
                INSERT INTO ""@DORBEFEN_OPDC"" (""Code"", ""Name"", ""U_MultipleResourcesView"") VALUES ('1', 'Terminal', 'V1')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_PDCSettings").LoadForm();
            // Menu 1290 runs on the form before the pick; the test then expects update mode and an
            // update of row '1', not a new row.
            run.Invoke(null, new object[] { application, "menu", new List<string> { "1290", form.UniqueID } });
            // The choose on mltRscTxB opens a selector instead of setting the box; the "x"
            // argument is not the value that ends up in it.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "mltRscTxB", "x" } });
            // The selector is taken as the active form right after the choose, so nothing else may
            // open in between.
            Gui.Form selector = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
            // Grid row 1 of the selector is pressed; with V1 and V2 in the table, the asserts
            // expect this row to yield V2.
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "1" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });
            Assert.Equal("V2", ((Gui.EditText)form.Items.Item("mltRscTxB").Specific).Value);
            // Picking a view counts as an edit: the form must be in update mode before the press
            // of "1" saves it.
            Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);

            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });
            // Reads row '1' back by its code; V2 there shows the update overwrote the V1 inserted
            // above.
            Assert.Equal("V2", Sql(@"SELECT ""U_MultipleResourcesView"" FROM ""@DORBEFEN_OPDC"" WHERE ""Code"" = '1'"));
        }

        /// <summary>
        /// Same helper as in the other settings tests: a new local connection per call, returning
        /// the first column of the first row or null.
        /// </summary>
        static object Sql(string sql)
        {
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                db.Open();
                using (var command = new NpgsqlCommand(sql, db))
                    return command.ExecuteScalar();
            }
        }
    }
}
