/*
 * Opens the PM schedule form on its own fresh database and adds a schedule with one remark through
 * the form. It then reads back, with Npgsql, the Code stored for that remark, and searches the
 * form by the same remark. Status bar messages are collected from the start, so an error raised by
 * either click fails the test. Because the Code comes straight from the table between the two
 * clicks, the last check compares the found record with what was written, not with the form's own
 * state.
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

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// The PM schedule screen (form DORBEFEN_OPMS) on a database of its own: a schedule added there gets
    /// its Code from its data handler and is found again.
    /// </summary>
    public class PMScheduleAddFindTests
    {
        [Fact]
        public void AScheduleAddedOnItsScreenGetsACodeAndIsFoundAgain()
        {
            FreshDatabase.Make("sbo_test_plantmaintenance_pms", "PlantMaintenance", "CommonMasterData");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            // Each message is stored as its type followed by the text, which lets the assertion
            // below match the smt_Error prefix.
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OPMS").LoadForm();
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OPMS");
            application.ActivateMenuItem("1282");
            header.SetValue("U_Remarks", 0, "Monthly oil check");
            form.Items.Item("1").Click();
            string code;
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_plantmaintenance_pms"))
            {
                db.Open();
                // Reads the Code by the remark, which is unique here because the database was made
                // fresh for this test.
                using (var read = new NpgsqlCommand(@"SELECT ""Code"" FROM ""@DORBEFEN_OPMS"" WHERE ""U_Remarks"" = 'Monthly oil check'", db))
                    code = (string)read.ExecuteScalar();
            }
            application.ActivateMenuItem("1281");
            header.SetValue("U_Remarks", 0, "Monthly oil check");
            form.Items.Item("1").Click();

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            Assert.False(string.IsNullOrEmpty(code));
            // OK mode, together with a header Code equal to the stored one, shows the search
            // loaded the row just added.
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal(code, header.GetValue("Code", 0).Trim());
        }
    }
}
