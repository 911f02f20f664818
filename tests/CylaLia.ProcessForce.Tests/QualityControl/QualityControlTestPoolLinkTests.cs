// The QC test screen's item handler: the link arrow of the test's pool number opens the QC test pool
// screen when a pool of that number exists (found by its pool number, not its key), and nothing
// otherwise.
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
    public class QualityControlTestPoolLinkTests
    {
        const string Server = "Host=127.0.0.1;Username=postgres";
        const string DatabaseName = "sbo_test_qc_poollnk";

        [Fact]
        public void ThePoolNumberLinkOpensThatPool()
        {
            FreshDatabase.Make(DatabaseName, "QualityControlTestPool", "QualityControl.QualityControlTest");
            using (var db = new NpgsqlConnection(Server + ";Database=" + DatabaseName))
            {
                db.Open();
                using (var reset = new NpgsqlCommand(@"DELETE FROM ""@DORBEFEN_OQCP"";
                    INSERT INTO ""@DORBEFEN_OQCP"" (""DocEntry"", ""DocNum"", ""U_QcTestPoolNo"") VALUES (4, 4, 6), (5, 5, 7)", db))
                    reset.ExecuteNonQuery();
            }

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form test = FormDispatcher.Dispatch("DORBEFEN_OQCT").LoadForm();
            Gui.DBDataSource header = test.DataSources.DBDataSources.Item("@DORBEFEN_OQCT");
            if (header.Size == 0)
                header.InsertRecord(0);
            // The pool screen's menu entry, as the add-on's menu holds it; opening it passes the
            // licence check first (which the stand-in licence server refuses).
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_QCPool\" FatherUID=\"4352\" String=\"QC Test Pool\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            int asked = 0;
            application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
            {
                bubble = true;
                if (menu.BeforeAction && menu.MenuUID == "DORBEFEN_QCPool")
                    asked++;
            };

            header.SetValue("U_QcPoolNo", 0, "9");
            test.Items.Item("PoolNoLnk").Click();
            Assert.Equal(0, asked);

            header.SetValue("U_QcPoolNo", 0, "7");
            test.Items.Item("PoolNoLnk").Click();
            Assert.Equal(1, asked);
        }
    }
}
