using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The vehicle inspection groups and reasons screens (menus DORBEFEN_VIG, DORBEFEN_VIR), each on a
    /// database of its own with 001's vehicle inspection objects: OK in add mode adds an entry under
    /// the table's next code (given by the screen's data handler) and find mode finds it again.
    /// </summary>
    public class VehicleInspectionMasterDataScreenTests
    {
        static void AddAndFind(string database, string menu, string table)
        {
            FreshDatabase.Make(database, "VehicleInspection");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch(menu).LoadForm();
            application.ActivateMenuItem("1282");
            form.Items.Item("1").Click();
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + database))
            {
                db.Open();
                using (var read = new NpgsqlCommand("SELECT string_agg(\"Code\", ',') FROM \"" + table + "\"", db))
                    Assert.Equal("1", read.ExecuteScalar());
            }

            application.ActivateMenuItem("1281");
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("1", form.DataSources.DBDataSources.Item(table).GetValue("Code", 0).Trim());
        }

        [Fact]
        public void AGroupIsAddedUnderTheNextCodeAndFoundAgain()
        {
            AddAndFind("sbo_test_vig_screen", "DORBEFEN_VIG", "@DORBEFEN_OCVR");
        }

        [Fact]
        public void AReasonIsAddedUnderTheNextCodeAndFoundAgain()
        {
            AddAndFind("sbo_test_vir_screen", "DORBEFEN_VIR", "@DORBEFEN_OCVC");
        }
    }
}
