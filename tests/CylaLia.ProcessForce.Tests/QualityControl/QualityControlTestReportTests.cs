using System;
using System.Collections.Generic;
using System.Linq;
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

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The QC test report's selection screen (DORBEFEN_QCTREP), opened behind the licence check on a
    /// database of its own that holds 001's QC test tables: OK shows the QC tests that pass the
    /// filters (here an item code range and a created date from) on the results screen, one row per
    /// batch of the test.
    /// </summary>
    public class QualityControlTestReportTests
    {
        const string Server = "Host=127.0.0.1;Username=postgres";
        const string DatabaseName = "sbo_test_qc_qctrep";

        [Fact]
        public void OkShowsTheTestsThatPassTheFilters()
        {
            FreshDatabase.Make(DatabaseName, "QualityControl.QualityControlTest");
            using (var db = new NpgsqlConnection(Server + ";Database=" + DatabaseName))
            {
                db.Open();
                // Three QC tests: of A100 created 1 December (batch B1), of A200 created 1 December
                // (batch B2) and of A100 created 1 November (batch B3).
                using (var reset = new NpgsqlCommand(@"INSERT INTO ""OWHS"" (""WhsCode"", ""WhsName"") VALUES ('W1', 'Main') ON CONFLICT DO NOTHING;
                    DELETE FROM ""@DORBEFEN_QCT2""; DELETE FROM ""@DORBEFEN_OQCT"";
                    INSERT INTO ""@DORBEFEN_OQCT"" (""DocEntry"", ""DocNum"", ""U_ItemCode"", ""U_ItemName"", ""U_WhsCode"", ""U_TestProtocolNo"", ""U_Created"", ""U_SampleSize"") VALUES
                        (1, 101, 'A100', 'Flour', 'W1', 'TP1', '2026-12-01', 2.5), (2, 102, 'A200', 'Sugar', 'W1', 'TP2', '2026-12-01', 1),
                        (3, 103, 'A100', 'Flour', 'W1', 'TP1', '2026-11-01', 1);
                    INSERT INTO ""@DORBEFEN_QCT2"" (""DocEntry"", ""LineId"", ""U_Batch"") VALUES (1, 1, 'B1'), (2, 1, 'B2'), (3, 1, 'B3')", db))
                    reset.ExecuteNonQuery();
            }

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form selection = FormDispatcher.Dispatch("DORBEFEN_QCTREP").LoadForm();
            selection.DataSources.UserDataSources.Item("itemCode_f").ValueEx = "A100";
            selection.DataSources.UserDataSources.Item("itemCode_t").ValueEx = "A100";
            selection.DataSources.UserDataSources.Item("creDate_f").ValueEx = "20261115";

            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "press", new List<string> { selection.UniqueID, "1" } });

            Gui.Form results = null;
            for (int i = 0; i < application.Forms.Count; i++)
                if (application.Forms.Item(i).TypeEx == "DORBEFEN_QCTR")
                    results = application.Forms.Item(i);
            Assert.NotNull(results);
            Gui.DataTable data = results.DataSources.DataTables.Item("QCTRDT");
            Assert.Equal(1, data.Rows.Count);
            Assert.Equal(101, Convert.ToInt32(data.GetValue("QCDocNum", 0)));
            Assert.Equal("A100", data.GetValue("ItemCode", 0));
            Assert.Equal("B1", data.GetValue("Batch", 0));
            Assert.Equal("TP1", data.GetValue("TestProt", 0));
        }

        /// <summary>The item picked in the item box's list and the status picked in its combo filter the report.</summary>
        [Fact]
        public void TheItemPickedAndTheStatusChosenFilterTheReport()
        {
            Company company = FreshDatabase.Make("sbo_test_qc_qctrep_boxes", "QualityControl.QualityControlTest");
            ClientUser.Rows(company, "INSERT INTO \"OITM\" (\"ItemCode\") VALUES ('A100');" +
                "INSERT INTO \"@DORBEFEN_OQCT\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Status\") VALUES (1, 101, 'A100', 'CR'), (2, 102, 'A100', 'ST'), (3, 103, 'A200', 'ST')");
            var user = new ClientUser();
            string selection = user.Open("DORBEFEN_QCTREP");
            user.Do("choose", selection, "itemCode_f", "A100");
            user.Do("choose", selection, "itemCode_t", "A100");
            user.Do("set", selection, "U_Status", "ST");
            user.Do("press", selection, "1");

            Gui.DataTable data = user.Form("DORBEFEN_QCTR").DataSources.DataTables.Item("QCTRDT");
            Assert.Equal("102", string.Join(" ", Enumerable.Range(0, data.Rows.Count).Select(i => data.GetValue("QCDocNum", i).ToString())));
            company.Disconnect();
        }
    }
}
