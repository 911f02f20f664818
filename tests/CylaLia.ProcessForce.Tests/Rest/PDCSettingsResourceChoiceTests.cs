// The shop floor terminal settings screen: the resource picked in its resource code list goes into the
// settings' resource code, and Add saves it with the new settings.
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
    public class PDCSettingsResourceChoiceTests
    {
        const string Database = "sbo_test_rest_rsccode";

        [Fact]
        public void TheResourcePickedInTheListIsAddedWithTheSettings()
        {
            // Make is asked for "Resources" as well as "PDCSettings"; the row inserted next goes
            // into @DORBEFEN_ORSC.
            FreshDatabase.Make(Database, "PDCSettings", "Resources");
            // The resource's key is '7' while its code is WELD01, so the test can tell choosing by
            // key apart from storing the code.
            Sql(@"INSERT INTO ""@DORBEFEN_ORSC"" (""Code"", ""Name"", ""U_RscCode"") VALUES ('7', 'Welder', 'WELD01')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_PDCSettings").LoadForm();
            run.Invoke(null, new object[] { application, "menu", new List<string> { "1282", form.UniqueID } });
            // The choose passes key "7"; the box must then hold WELD01, the resource's U_RscCode,
            // not the key.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "rscCodeTxB", "7" } });
            Assert.Equal("WELD01", ((Gui.EditText)form.Items.Item("rscCodeTxB").Specific).Value);

            // The press of "1" after menu 1282 stores the settings; the query has no filter, so it
            // checks the first row returned.
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });
            Assert.Equal("WELD01", Sql(@"SELECT ""U_RscCode"" FROM ""@DORBEFEN_OPDC"""));
        }

        /// <summary>
        /// New local connection per call to sbo_test_rest_rsccode; returns the first column of the
        /// first row, or null when there is none.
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
