// The close manufacturing orders criteria screen (menu DORBEFEN_MORCSC) on a database of its own with 001's
// resources: its resource range fields pick from the resources' list (the choose-from-list names the resource
// object) and take the picked resource's code.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Scheduling
{
    public class CloseManufacturingOrdersResourcePickTests
    {
        [Fact]
        public void AResourcePickedForTheRangeGivesItsCode()
        {
            // The database gets only the resource tables, and one resource row is written straight
            // into its table so the pick has something to choose; its Code '7' is the key the
            // choose command below passes.
            FreshDatabase.Make("sbo_test_sched_morcsc_rsc", "Resources");
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_sched_morcsc_rsc"))
            {
                db.Open();
                using (var fill = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_ORSC"" (""Code"", ""Name"", ""U_RscCode"", ""U_RscName"") VALUES ('7', '7', 'WELD-1', 'Welder')", db))
                    fill.ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            // Each status bar message is kept as its type followed by its text, so the check below
            // can find any error-typed message by its 'smt_Error' prefix.
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            // The 'morSelector' holder is cleared before the form loads, so criteria held from
            // another test in the same process cannot reach this form.
            FormDataHolder.Clear("morSelector");
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MORCSC").LoadForm();
            // The non-public Commands.Run is reached by reflection and given the verb 'choose'
            // with the form's unique ID, the range field 'resource_f' and the row key '7', as the
            // user's pick from the list would give them.
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "resource_f", "7" } });

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            // The value is trimmed before comparing, so only the code 'WELD-1' itself is checked
            // and not any padding around it.
            Assert.Equal("WELD-1", form.DataSources.UserDataSources.Item("resource_f").ValueEx.Trim());
        }
    }
}
