/*
 * Drives the menu configurator form through the UI API and checks its effect on the menu built
 * afterwards. Setup creates the test database if needed, connects a DI Company, registers it with
 * ConnectionHolder and deletes the manager's menu XML file. The test connects the UI, registers
 * events and loads the form. It unticks one entry for user manager and saves. It then rebuilds the
 * menu as that user and expects only that entry to be gone.
 */
using System;
using System.IO;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Menu.MenuConfigurator;
using static CylaLia.Core.UI.UIInitializator;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Tools
{
    /// <summary>
    /// The menu configurator screen (menu DORBEFEN_25, form DORBEFEN_MenuConfig), opened behind the
    /// licence check as its menu entry would open it once the licence is granted: a user's entry
    /// switched off and saved is missing from the add-on's menu built for that user.
    /// </summary>
    public class MenuConfiguratorScreenTests : IDisposable
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_tools";
        readonly Company company;

        public MenuConfiguratorScreenTests()
        {
            // Set before connecting so the Company below works on this class's database.
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                // Creating only when pg_database lacks the name keeps reruns from failing on an
                // existing database.
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_tools'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_tools", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);
            // A menu file left for manager by an earlier run would otherwise shape the form and
            // the rebuilt menu, so each test starts without one; Dispose deletes it again.
            File.Delete(ProcessForceMenuExtractor.GetXmlFilePath("manager"));
        }

        public void Dispose()
        {
            File.Delete(ProcessForceMenuExtractor.GetXmlFilePath("manager"));
            company.Disconnect();
        }

        [Fact]
        public void AnEntrySwitchedOffForAUserIsNotInTheMenuBuiltForThatUser()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            // The UI assembly is loaded by name before event registration and form dispatch run.
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // The form is dispatched straight from its menu id, so no licence prompt stands
            // between the test and the form.
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_25").LoadForm();
            ((Gui.ComboBox)form.Items.Item("usrCbx").Specific).Select("manager", Gui.BoSearchKey.psk_ByValue);
            var matrix = (Gui.Matrix)form.Items.Item("menuCfgMtx").Specific;
            int row = 0;
            // Matrix rows are 1-based; row keeps the last row whose uid matches, and stays 0 when
            // none does, which the next assert rejects.
            for (int i = 1; i <= matrix.RowCount; i++)
                if (matrix.Columns.Item("pfmUidCol").Cells.Item(i).Specific.Value == "DORBEFEN_CLTMP")
                    row = i;
            Assert.NotEqual(0, row);
            ((Gui.CheckBox)matrix.Columns.Item("pfmDspCol").Cells.Item(row).Specific).Checked = false;
            form.Items.Item("saveBtn").Click();

            // The user name is switched before the menu is built, so the build reads manager's
            // saved settings.
            company.UserName = "manager";
            new MenuManager("UI/Menu/menu.xml", ConnectionHolder.Application, "DORBEFEN_MENU");
            Assert.False(ConnectionHolder.Application.Menus.Exists("DORBEFEN_CLTMP"));
            // A second entry that was left on must still exist, showing the menu was built and
            // only the unticked entry dropped.
            Assert.True(ConnectionHolder.Application.Menus.Exists("DORBEFEN_81"));
        }
    }
}
