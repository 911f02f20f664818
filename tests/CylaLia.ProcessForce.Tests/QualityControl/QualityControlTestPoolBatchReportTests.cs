using System;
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
    /// <summary>
    /// The QC test pool screen (menu DORBEFEN_QCPool), opened behind the licence check on a database
    /// of its own that holds 001's pool, QC test and additional batch details tables: the batch
    /// report entry of its context menu shows the batches of the pool's QC tests.
    /// </summary>
    public class QualityControlTestPoolBatchReportTests
    {
        const string Server = "Host=127.0.0.1;Username=postgres";
        const string DatabaseName = "sbo_test_qc_pool";

        [Fact]
        public void TheBatchReportEntryShowsTheBatchesOfThePoolsTests()
        {
            FreshDatabase.Make(DatabaseName, "QualityControlTestPool", "QualityControl.QualityControlTest", "AdditionalBatchDetails");
            using (var db = new NpgsqlConnection(Server + ";Database=" + DatabaseName))
            {
                db.Open();
                // The numbering series the screen lists (the pool's and the goods receipt PO's), two QC
                // tests of pool 7 (batches B1, B2) and one of pool 8 (batch B3).
                using (var reset = new NpgsqlCommand(@"INSERT INTO ""NNM1"" (""Series"", ""SeriesName"", ""ObjectCode"") VALUES (901, 'Primary', 'DORBEFEN_QCPool'), (902, 'Primary', '20') ON CONFLICT DO NOTHING;
                    DELETE FROM ""@DORBEFEN_QCT2""; DELETE FROM ""@DORBEFEN_OQCT"";
                    INSERT INTO ""@DORBEFEN_OQCT"" (""DocEntry"", ""DocNum"", ""U_ItemCode"", ""U_QcPoolNo"") VALUES (1, 101, 'A100', 7), (2, 102, 'A100', 8), (3, 103, 'A100', 7);
                    INSERT INTO ""@DORBEFEN_QCT2"" (""DocEntry"", ""LineId"", ""U_Batch"") VALUES (1, 1, 'B1'), (2, 1, 'B3'), (3, 1, 'B2')", db))
                    reset.ExecuteNonQuery();
            }

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form pool = FormDispatcher.Dispatch("DORBEFEN_QCPool").LoadForm();
            Gui.DBDataSource header = pool.DataSources.DBDataSources.Item("@DORBEFEN_OQCP");
            if (header.Size == 0)
                header.InsertRecord(0);
            header.SetValue("U_QcTestPoolNo", 0, "7");
            pool.Mode = Gui.BoFormMode.fm_OK_MODE;

            // The user right-clicks the pool and picks the batch report entry from the menu shown.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            run.Invoke(null, new object[] { application, "rclick", new List<string> { pool.UniqueID, "SeriesCmb" } });
            run.Invoke(null, new object[] { application, "menu", new List<string> { "DORBEFEN_QCTBatchRpt", pool.UniqueID } });

            Gui.Form report = null;
            for (int i = 0; i < application.Forms.Count; i++)
                if (application.Forms.Item(i).TypeEx == "DORBEFEN_QCTBatchRpt")
                    report = application.Forms.Item(i);
            Assert.NotNull(report);
            Gui.DataTable data = report.DataSources.DataTables.Item("Data");
            Assert.Equal(2, data.Rows.Count);
            Assert.Equal("B1", data.GetValue("BatchCode", 0));
            Assert.Equal("B2", data.GetValue("BatchCode", 1));
            Assert.Equal(103, Convert.ToInt32(data.GetValue("DocNum", 1)));
        }
    }
}
