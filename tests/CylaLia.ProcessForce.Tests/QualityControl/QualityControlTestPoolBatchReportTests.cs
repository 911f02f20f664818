using System;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The QC test pool screen (menu DORBEFEN_QCPool), opened behind the licence check on a database
    /// of its own that holds 001's pool, QC test and additional batch details tables: a pool added there takes the next
    /// pool number, and the batch report entry of its context menu shows the batches of the pool's QC tests.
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
                    DELETE FROM ""@DORBEFEN_QCT2""; DELETE FROM ""@DORBEFEN_OQCT""; DELETE FROM ""@DORBEFEN_OQCP"";
                    INSERT INTO ""@DORBEFEN_OQCP"" (""DocEntry"", ""DocNum"", ""U_QcTestPoolNo"") VALUES (90, 90, 6);
                    INSERT INTO ""@DORBEFEN_OQCT"" (""DocEntry"", ""DocNum"", ""U_ItemCode"", ""U_QcPoolNo"") VALUES (1, 101, 'A100', 7), (2, 102, 'A100', 8), (3, 103, 'A100', 7);
                    INSERT INTO ""@DORBEFEN_QCT2"" (""DocEntry"", ""LineId"", ""U_Batch"") VALUES (1, 1, 'B1'), (2, 1, 'B3'), (3, 1, 'B2')", db))
                    reset.ExecuteNonQuery();
            }

            // The user adds a pool (it takes the next pool number, 7), finds it and picks the batch report entry from its right-click menu.
            var user = new ClientUser();
            string pool = user.Open("DORBEFEN_QCPool");
            user.Do("menu", "1282");
            user.Do("set", pool, "DescriptionTbx", "Acid pool");
            user.Do("press", pool, "1");
            user.Do("menu", "1281");
            user.Do("set", pool, "DescriptionTbx", "Acid pool");
            user.Do("press", pool, "1");
            user.Do("rclick", pool, "DescriptionTbx");
            user.Do("menu", "DORBEFEN_QCTBatchRpt", pool);

            Gui.Form report = user.Form("DORBEFEN_QCTBatchRpt");
            Assert.NotNull(report);
            Gui.DataTable data = report.DataSources.DataTables.Item("Data");
            Assert.Equal(2, data.Rows.Count);
            Assert.Equal("B1", data.GetValue("BatchCode", 0));
            Assert.Equal("B2", data.GetValue("BatchCode", 1));
            Assert.Equal(103, Convert.ToInt32(data.GetValue("DocNum", 1)));
        }
    }
}
