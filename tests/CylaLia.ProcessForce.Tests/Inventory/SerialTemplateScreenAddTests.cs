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
    /// The serial template screen (menu DORBEFEN_69) on a database of its own with 001's serial template object
    /// (DORBEFEN_SerialTemplate over @DORBEFEN_OSTM), opened behind the licence check: in add mode, a code and name typed
    /// and OK pressed, the template is saved under that code with its name and its object's code.
    /// </summary>
    public class SerialTemplateScreenAddTests : IDisposable
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_serialtemplate";
        readonly Company company;

        public SerialTemplateScreenAddTests()
        {
            company = FreshDatabase.Make("sbo_test_serialtemplate", "SerialTemplate");
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void ATemplateTypedInAddModeIsSaved()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_69").LoadForm();
            application.ActivateMenuItem("1282");
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);

            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "CodeEdt", "SN01" } });
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "TmpNamEdt", "Pumps" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });

            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var obj = new NpgsqlCommand(@"SELECT ""Object"" || ' ' || ""U_TemplateName"" FROM ""@DORBEFEN_OSTM"" WHERE ""Code"" = 'SN01'", db))
                    Assert.Equal("DORBEFEN_SerialTemplate Pumps", obj.ExecuteScalar());
            }
        }
    }
}
