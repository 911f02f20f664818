// The shop floor terminal settings screen: its activity type list offers the client's activity types
// (OCLT); the one picked is added with the new settings.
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
    public class PDCSettingsActivityTypeTests
    {
        const string Database = "sbo_test_rest_acttyp";

        [Fact]
        public void TheActivityTypePickedIsAddedWithTheSettings()
        {
            FreshDatabase.Make(Database, "PDCSettings");
            // Rows go straight into OCLT with codes 1 and 2, so the combo value "2" set below
            // names 'Shop floor work'.
            Sql(@"INSERT INTO ""OCLT"" (""Code"", ""Name"") VALUES (1, 'Meeting'), (2, 'Shop floor work')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Commands.Run is non-public and static, so it is fetched by reflection and invoked
            // with a null target; each call passes the application, a command word and that
            // command's string arguments.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_PDCSettings").LoadForm();
            // Menu 1282 runs on the loaded form before any value is set; the press of item "1"
            // afterwards is what the final query expects to have written the settings row.
            run.Invoke(null, new object[] { application, "menu", new List<string> { "1282", form.UniqueID } });
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "actTypCbx", "2" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });

            // Assert.Equal compares as object here, so this passes only if U_ActType reads back as
            // the string "2", not as a number.
            Assert.Equal("2", Sql(@"SELECT ""U_ActType"" FROM ""@DORBEFEN_OPDC"""));
        }

        /// <summary>
        /// Opens a new connection per call to this class's own database on the local server and
        /// returns ExecuteScalar's result: the first column of the first row, or null for a
        /// statement such as the INSERT above.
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
