// The shop floor settings screen: the task list field's list shows the user queries in the data selector;
// the query picked there becomes the settings' task list.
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
    public class PDCSettingsTaskListChoiceTests
    {
        [Fact]
        public void TheQueryPickedInTheTaskListBecomesTheTaskList()
        {
            // This database name is used only here; the clear test uses sbo_test_rest_pdctsk2.
            FreshDatabase.Make("sbo_test_rest_pdctsk", "PDCSettings");
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_rest_pdctsk"))
            {
                db.Open();
                // One query category and two user queries, keys 11 and 12, fill OQCN and OUQR; the
                // selector's grid row 1 picked below is expected to give key 12.
                using (var fill = new NpgsqlCommand(@"INSERT INTO ""OQCN"" (""CategoryId"", ""CatName"") VALUES (1, 'Shop floor');
                    INSERT INTO ""OUQR"" (""IntrnalKey"", ""QCategory"", ""QName"", ""QString"") VALUES (11, 1, 'All tasks', 'SELECT 1'), (12, 1, 'Open tasks', 'SELECT 1')", db))
                    fill.ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_PDCSettings").LoadForm();
            // The choose on tsklst opens the data selector rather than setting the text; "x" is
            // not the value asserted.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "tsklst", "x" } });
            // ActiveForm is read at once after the choose, so it must be the selector just opened.
            Gui.Form selector = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "1" } });
            // Pressing selectBtn confirms the pressed grid row; the key then has to be in the
            // settings data source.
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });

            // The query key, not its name, lands in row 0 of @DORBEFEN_OPDC; Trim removes padding.
            Assert.Equal("12", form.DataSources.DBDataSources.Item("@DORBEFEN_OPDC").GetValue("U_TaskListID", 0).Trim());
        }
    }
}
