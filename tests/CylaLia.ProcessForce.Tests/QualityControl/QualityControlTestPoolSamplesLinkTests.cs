// The QC test pool screen (menu DORBEFEN_QCPool): the link arrow of a sample's document number in the
// samples grid opens the QC test screen when a test of the sample's test number exists, and nothing
// otherwise.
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

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    public class QualityControlTestPoolSamplesLinkTests
    {
        [Fact]
        public void ASamplesDocumentLinkOpensItsTest()
        {
            FreshDatabase.Make("sbo_test_qualitycontrol_qcpool", "QualityControlTestPool", "QualityControl.QualityControlTest");
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_qualitycontrol_qcpool"))
            {
                db.Open();
                using (var fill = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_OQCT"" (""DocEntry"", ""DocNum"", ""U_QcTestNo"") VALUES (8, 8, 3)", db))
                    fill.ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // The QC test screen's menu entry, as the add-on's menu holds it; opening it passes the
            // licence check first (which the stand-in licence server refuses).
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_OQCT\" FatherUID=\"4352\" String=\"QC Test\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            int asked = 0;
            application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
            {
                bubble = true;
                if (menu.BeforeAction && menu.MenuUID == "DORBEFEN_OQCT")
                    asked++;
            };

            Gui.Form pool = FormDispatcher.Dispatch("DORBEFEN_QCPool").LoadForm();
            // The pool's samples, as its data handler lists them: a sample of test 4 (none) and one of test 3.
            Gui.DataTable samples = pool.DataSources.DataTables.Item("SamplesDataTable");
            samples.Rows.Add(2);
            samples.SetValue("U_QcTestNo", 0, 4);
            samples.SetValue("U_QcTestNo", 1, 3);
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            run.Invoke(null, new object[] { application, "link", new List<string> { pool.UniqueID, "QctTsRMtx", "DocNum", "0" } });
            Assert.Equal(0, asked);
            run.Invoke(null, new object[] { application, "link", new List<string> { pool.UniqueID, "QctTsRMtx", "DocNum", "1" } });
            Assert.Equal(1, asked);
        }
    }
}
