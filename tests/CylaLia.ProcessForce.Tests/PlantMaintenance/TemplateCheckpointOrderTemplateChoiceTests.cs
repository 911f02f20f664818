// The template checkpoint screen: the maintenance order template chosen in the checkpoint's order template
// list becomes the checkpoint's order template, with the template's priority.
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

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// One xUnit test: with order template MOT1 of priority 2 in the database, choosing MOT1 in the
    /// checkpoint's TempMOTbx box must fill both the template and the priority fields of the
    /// checkpoint header.
    /// </summary>
    public class TemplateCheckpointOrderTemplateChoiceTests
    {
        [Fact]
        public void TheChosenOrderTemplateAndItsPriorityGoIntoTheCheckpoint()
        {
            // Builds a database for this test alone that holds the two plant maintenance objects
            // it needs.
            FreshDatabase.Make("sbo_test_plantmaintenance_tchmot", "PlantMaintenance.TemplateCheckpoint", "PlantMaintenance.MaintenanceOrderTemplate");
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_plantmaintenance_tchmot"))
            {
                db.Open();
                // Seeds the only order template, MOT1, with U_MOPriority '2'. That is the value
                // the last assert expects to be copied into U_MainOrderPriority. The connection is
                // closed before the UI connects.
                using (var fill = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_OMOT"" (""Code"", ""Name"", ""U_MOPriority"") VALUES ('MOT1', 'MOT1', '2')", db))
                    fill.ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_TempCheck").LoadForm();
            // The static non-public Run method on SAPbouiCOM.Commands is reached by reflection. It
            // replays a named user action with its arguments, here "choose" on form, item
            // TempMOTbx and value MOT1.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "TempMOTbx", "MOT1" } });

            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OTCH");
            // Values are trimmed before comparing, so trailing spaces from the data source don't
            // count.
            Assert.Equal("MOT1", header.GetValue("U_TemplateMainOrder", 0).Trim());
            Assert.Equal("2", header.GetValue("U_MainOrderPriority", 0).Trim());
        }
    }
}
