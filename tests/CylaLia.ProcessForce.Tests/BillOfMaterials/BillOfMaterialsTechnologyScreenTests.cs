/*
 * Checks the round trip on the bill of materials technology screen: in add mode an item code typed
 * into item "7" and saved with button "1" becomes a @DORBEFEN_OBOM row. The test reads that row's
 * Code straight from Postgres, then switches to find mode, types the same item code and presses
 * "1" again. It expects OK mode with the header data source holding that Code and item. The
 * database is built in the constructor and the company is disconnected in Dispose.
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

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    /// <summary>
    /// The bill of materials technology screen (menu DORBEFEN_81, form DORBEFEN_OBOMTech) on a database of its own
    /// with 001's bill of materials object (DORBEFEN_OBOMCode over @DORBEFEN_OBOM), opened behind the licence check:
    /// a bill of materials typed in add mode is saved through the screen's data handler and found again in find mode.
    /// </summary>
    public class BillOfMaterialsTechnologyScreenTests : IDisposable
    {
        /// <summary>
        /// Names the same database that the constructor builds; the two must be changed together.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_bomt";
        readonly Company company;

        /// <summary>
        /// xUnit creates a new instance for each test, so the database is remade before each test
        /// and Dispose disconnects after it.
        /// </summary>
        public BillOfMaterialsTechnologyScreenTests()
        {
            company = FreshDatabase.Make("sbo_test_bomt", "BillOfMaterials");
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void ABillOfMaterialsAddedOnTheScreenIsFoundAgain()
        {
            // The same session setup as Start in the routing choice tests, written out inline.
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_81").LoadForm();
            application.ActivateMenuItem("1282");
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "7", "BOMT-4711" } });
            // In add mode, pressing "1" is what saves the new bill.
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });

            string code;
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // If no row matches, ExecuteScalar returns null, Convert.ToString turns it into an
                // empty string, and the assert below fails.
                using (var saved = new NpgsqlCommand(@"SELECT ""Code"" FROM ""@DORBEFEN_OBOM"" WHERE ""U_ItemCode"" = 'BOMT-4711'", db))
                    code = Convert.ToString(saved.ExecuteScalar());
            }
            Assert.False(string.IsNullOrEmpty(code));

            application.ActivateMenuItem("1281");
            Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, form.Mode);
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "7", "BOMT-4711" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });

            // A find that matches a bill leaves the form in OK mode; the header must then show the
            // Code read from the table.
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OBOM");
            Assert.Equal(code, header.GetValue("Code", 0).Trim());
            Assert.Equal("BOMT-4711", header.GetValue("U_ItemCode", 0).Trim());
        }
    }
}
