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
    /// The QC test pool screen (menu DORBEFEN_QCPool): a passed pool set to closed while fewer of its
    /// QC tests passed than its acceptance number asks first; answered No (the default), the update is
    /// stopped and the pool stays open. Once enough of its tests passed, it closes.
    /// </summary>
    public class QualityControlTestPoolClosingTests
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_qualitycontrol_close2";

        private static void Sql(string text)
        {
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var command = new NpgsqlCommand(text, db))
                    command.ExecuteNonQuery();
            }
        }

        private static object PoolStatus()
        {
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var read = new NpgsqlCommand(@"SELECT ""U_Status"" FROM ""@DORBEFEN_OQCP""", db))
                    return read.ExecuteScalar();
            }
        }

        [Fact]
        public void ClosingAPassedPoolWithTooFewPassedTestsIsStoppedWhenAnsweredNo()
        {
            FreshDatabase.Make("sbo_test_qualitycontrol_close2", "QualityControlTestPool", "QualityControl.QualityControlTest");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_QCPool").LoadForm();
            application.ActivateMenuItem("1282");
            form.Items.Item("1").Click();
            // Pool 7 has passed and needs 2 passed tests; one of its two tests passed, the other is open.
            Sql(@"UPDATE ""@DORBEFEN_OQCP"" SET ""U_QcTestPoolNo"" = 7, ""U_TestStatus"" = 'PS', ""U_AcceptanceNumberReq"" = 2;
                INSERT INTO ""@DORBEFEN_OQCT"" (""DocEntry"", ""DocNum"", ""U_QcPoolNo"", ""U_TestStatus"", ""U_Status"") VALUES (1, 1, 7, 'PS', 'CL'), (2, 2, 7, 'TD', 'ST')");

            application.ActivateMenuItem("1281");
            form.Items.Item("1").Click();
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OQCP");
            header.SetValue("U_Status", 0, "CL");
            form.Mode = Gui.BoFormMode.fm_UPDATE_MODE;
            form.Items.Item("1").Click();

            Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
            Assert.Equal("CR", PoolStatus());

            Sql(@"UPDATE ""@DORBEFEN_OQCT"" SET ""U_TestStatus"" = 'PS', ""U_Status"" = 'CL' WHERE ""DocEntry"" = 2");
            form.Items.Item("1").Click();

            Assert.Equal("CL", PoolStatus());
        }
    }
}
