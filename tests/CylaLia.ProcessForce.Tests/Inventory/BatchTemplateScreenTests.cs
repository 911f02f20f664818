/*
 * Drives the batch template form end to end through the client's UI API. The test connects and
 * registers the add-on's event handlers, then types into and presses the form's items through the
 * non-public Commands.Run entry point, as a user would. It checks the saved row directly in
 * PostgreSQL. It then switches the same form to find mode and checks that the record loads back
 * into the form's header data source. The constructor makes the database through
 * FreshDatabase.Make and Dispose disconnects it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Inventory
{
    /// <summary>
    /// The batch number template screen (menu DORBEFEN_68) on a database of its own with 001's batch template
    /// object (DORBEFEN_BatchTemplate over @DORBEFEN_OBTM), opened behind the licence check: in add mode the
    /// placeholder buttons append their placeholders to the template, OK saves it, and find mode finds it again.
    /// </summary>
    public class BatchTemplateScreenTests : IDisposable
    {
        /// <summary>
        /// Must name the same database the constructor makes; it is used only to read the saved
        /// template row back outside the UI API.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_batchtemplate";
        readonly Company company;

        public BatchTemplateScreenTests()
        {
            company = FreshDatabase.Make("sbo_test_batchtemplate", "BatchTemplate", "Configuration");
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void APlaceholderTemplateAddedOnTheScreenIsFoundAgain()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            // The UI assembly is loaded before the two registration calls, so it is already in the
            // app domain when they run.
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Commands.Run is non-public, so it is fetched by reflection. Each call passes the
            // application, a verb ("set" or "press") and a list holding the form UID, the item UID
            // and, for "set", the value.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_68").LoadForm();
            // The assert below checks that this menu leaves the form in add mode, which the
            // placeholder buttons and the save rely on.
            application.ActivateMenuItem("1282");
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "CodeEdt", "BT01" } });
            // Each placeholder button appends to the template, so MORBtn then CountBtn gives
            // %MORDN% followed by %Counter%, the exact string expected in the table.
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "MORBtn" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "CountBtn" } });
            // Item 1 is the form's OK button, which saves the new template.
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });

            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // The row is read with Npgsql rather than through the form, so the check proves it
                // reached the table. Convert.ToString turns a missing row's null into an empty
                // string, which fails the assert.
                using (var saved = new NpgsqlCommand(@"SELECT ""U_Template"" FROM ""@DORBEFEN_OBTM"" WHERE ""Code"" = 'BT01'", db))
                    Assert.Equal("%MORDN%%Counter%", Convert.ToString(saved.ExecuteScalar()));
            }

            // The same form is switched to find mode, as the next assert checks; typing the code
            // and pressing OK then performs the search.
            application.ActivateMenuItem("1281");
            Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, form.Mode);
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "CodeEdt", "BT01" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });

            // A successful find leaves the form in OK mode with the record in its header data
            // source; Trim drops any padding before the comparison.
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OBTM");
            Assert.Equal("%MORDN%%Counter%", header.GetValue("U_Template", 0).Trim());
        }
    }
}
