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
    /// The QC test pool screen (menu DORBEFEN_QCPool) on a database of its own with 001's pool
    /// object: a pool added in add mode is saved as a pool document under its series' next number,
    /// and find mode finds it again.
    /// </summary>
    public class QualityControlTestPoolScreenAddTests
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_qc_pool_screen";

        [Fact]
        public void APoolAddedOnTheScreenIsSavedAndFoundAgain()
        {
            FreshDatabase.Make("sbo_test_qc_pool_screen", "QualityControlTestPool");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_QCPool").LoadForm();
            application.ActivateMenuItem("1282");
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            form.Items.Item("1").Click();

            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var read = new NpgsqlCommand(@"SELECT concat(""DocNum"", ' ', ""Object"") FROM ""@DORBEFEN_OQCP""", db))
                    Assert.Equal("1 DORBEFEN_QCPool", read.ExecuteScalar());
            }

            application.ActivateMenuItem("1281");
            Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, form.Mode);
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("1", form.DataSources.DBDataSources.Item("@DORBEFEN_OQCP").GetValue("DocNum", 0).Trim());
        }
    }
}
