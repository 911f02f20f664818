/*
 * Writes one row into the common database's add-on register for the setup exe that matches this
 * process's bitness, then opens the about screen through the form dispatcher and reads the build
 * from its tbxPFBld box. The register row is written before the form loads, and the UI connection,
 * the UI assembly load and the event registration all precede Dispatch.
 */
using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Forms
{
    /// <summary>
    /// The about screen (menu DORBEFEN_AboutScreen) shows the add-on's build as the common database's
    /// register of installed add-ons (SBOCOMMON's SARI) holds it for the setup that installed it.
    /// </summary>
    public class AboutScreenTests
    {
        [Fact]
        public void TheAboutScreenShowsTheBuildTheAddOnRegisterHolds()
        {
            FreshDatabase.Make("sbo_test_forms_about", "Configuration");
            // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, which picks the setup
            // name this run matches.
            string setup = IntPtr.Size == 4 ? "CylaLia.ProcessForce.Setup.exe" : "CylaLia.ProcessForce.Setup.x64.exe";
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_forms_about"))
            {
                db.Open();
                // The setup name is passed as a parameter; the build is a literal that the
                // assertion below expects back unchanged.
                using (var insert = new NpgsqlCommand("INSERT INTO \"SBOCOMMON\".sari (\"InstName\", \"AddOnVer\") VALUES (@name, '10.00.412')", db))
                {
                    insert.Parameters.AddWithValue("name", setup);
                    insert.ExecuteNonQuery();
                }
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_AboutScreen").LoadForm();

            Assert.Equal("10.00.412", ((Gui.EditText)form.Items.Item("tbxPFBld").Specific).Value.Trim());
        }
    }
}
