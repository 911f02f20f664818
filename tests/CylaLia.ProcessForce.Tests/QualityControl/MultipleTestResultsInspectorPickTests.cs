/*
 * Reaches the multiple test results screen the way a user would and picks an inspector there. A QC
 * test is added on the screen, given one property line by SQL, and found again by its remark so
 * that the screen shows the line. A ctrl key command on that line then opens the results screen,
 * where the inspector is chosen.
 */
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
    /// The multiple test results screen, opened from a QC test's result line: an inspector picked in a row's
    /// inspector list (CFL_InspectorCode on DataMtx's InsCode) becomes the row's inspector with a time of day,
    /// and the complete row gets a new blank row after it (MultipleTestResultsEventHandler.OnChooseFromListAfter).
    /// </summary>
    public class MultipleTestResultsInspectorPickTests
    {
        /// <summary>
        /// Names the same database that FreshDatabase.Make creates for the test.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_qualitycontrol_mtrins";

        private static void Act(Gui.Application application, string verb, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, verb, new List<string>(args) });
        }

        /// <summary>
        /// Opens a new connection for each statement and closes it through the using blocks.
        /// </summary>
        private static void Sql(string sql)
        {
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var command = new NpgsqlCommand(sql, db))
                    command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void PickedInspectorFillsTheRowAndANewRowFollows()
        {
            FreshDatabase.Make("sbo_test_qualitycontrol_mtrins", "QualityControl.QualityControlTest", "QualityControl.TestProperty", "QualityControl.Inspector", "Configuration");
            // With no WHERE clause, multiple test results are turned on in every configuration
            // row.
            Sql(@"UPDATE ""@DORBEFEN_CONFIG"" SET ""U_EnableMultiTestRes"" = 'Y'");
            // Inspector key 7 has its own code INS1; the later pick uses key 7, and the row should
            // show INS1.
            Sql(@"INSERT INTO ""@DORBEFEN_OINS"" (""Code"", ""Name"", ""U_InsCode"", ""U_InsName"") VALUES ('7', '7', 'INS1', 'Ann')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OQCT").LoadForm();
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("RmkTbx").Specific).Value = "Multi 2";
            form.Items.Item("1").Click();
            Sql(@"INSERT INTO ""@DORBEFEN_QCT1"" (""DocEntry"", ""LineId"", ""U_LineNum"", ""U_PrpCode"", ""U_Expression"", ""U_RangeValueFrom"", ""U_RangeValueTo"", ""U_PassFail"") SELECT ""DocEntry"", 1, 1, 'PH', 'BT', 2, 4, 'T' FROM ""@DORBEFEN_OQCT""");
            // Finding by the same remark reloads the test, so the line written behind the screen
            // appears in the matrix.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("RmkTbx").Specific).Value = "Multi 2";
            form.Items.Item("1").Click();
            Act(application, "key", form.UniqueID, "QctTsRMtx", "tstValCol", "1", "9", "ctrl");

            // The results form is addressed by its type, DORBEFEN_QCTMulTsRs, and key 7 is chosen
            // in row 1 of the InsCode column of DataMtx.
            Act(application, "choose", "DORBEFEN_QCTMulTsRs", "DataMtx", "InsCode", "1", "7");

            Gui.DataTable data = application.Forms.ActiveForm.DataSources.DataTables.Item("Data");
            Assert.Equal("INS1", data.GetValue("InsCode", 0));
            Assert.False(string.IsNullOrEmpty(data.GetValue("Time", 0)));
            Assert.Equal(2, data.Rows.Count);
            // The added blank row sits at index 1 and carries RowNo 2.
            Assert.Equal(2, (int)data.GetValue("RowNo", 1));
        }
    }
}
