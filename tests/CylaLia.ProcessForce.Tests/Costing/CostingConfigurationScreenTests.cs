/*
 * Builds a fresh database with the ProductionCosting setup, adds the cost category CC1 over
 * Npgsql, and opens the costing configuration form through its dispatcher. It checks that the form
 * opens in OK mode on the header row with Code 00000001. It then picks CC1 through the CCtCodeTbx
 * choose command and clicks item 1. The test fails if any status bar message starts with the error
 * type, and finally it reads U_CCtCode back from the table.
 */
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

namespace CylaLia.ProcessForce.Tests.Costing
{
    /// <summary>
    /// The costing configuration screen (form CT_PC_OCCF) keeps the one record the install adds (Code 00000001):
    /// it opens on it, and a cost category picked in its list is saved on OK.
    /// </summary>
    public class CostingConfigurationScreenTests
    {
        [Fact]
        public void TheScreenShowsTheInstalledRecordAndSavesAPickedCostCategory()
        {
            FreshDatabase.Make("sbo_test_costing_ccf", "ProductionCosting");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_costing_ccf"))
            {
                db.Open();
                // Only Code and Name are filled in. CC1 is the key the choose command later passes
                // for this row.
                using (var fill = new NpgsqlCommand(@"INSERT INTO ""@CT_PC_OCCT"" (""Code"", ""Name"") VALUES ('CC1', 'Labour')", db))
                    fill.ExecuteNonQuery();
            }
            var messages = new List<string>();
            // The handler is attached before the form loads, so it catches errors raised both
            // while opening and while saving. Each entry starts with its message type name, such
            // as smt_Error.
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("CT_PC_OCCF").LoadForm();
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@CT_PC_OCCF");
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("00000001", header.GetValue("Code", 0).Trim());
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "CCtCodeTbx", "CC1" } });
            // Clicking item 1 saves the pick. The result is then read from the database rather
            // than the form, so the check proves the value was written.
            form.Items.Item("1").Click();

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_costing_ccf"))
            {
                db.Open();
                using (var read = new NpgsqlCommand(@"SELECT ""U_CCtCode"" FROM ""@CT_PC_OCCF"" WHERE ""Code"" = '00000001'", db))
                    Assert.Equal("CC1", read.ExecuteScalar());
            }
        }
    }
}
