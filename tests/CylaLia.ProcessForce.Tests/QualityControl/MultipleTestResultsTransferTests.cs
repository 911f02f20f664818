/*
 * Adds a QC test, writes one test result line into the database, then finds the test so the screen
 * loads that line. It then records a single value in the multiple test results screen with the
 * average ticked and presses OK. The test checks the line's result, tested value and font colour
 * on the screen, then saves and reads the stored rows back. Every step runs against one database,
 * so the name in Connection and the one given to FreshDatabase.Make must stay the same.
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
    /// The QC test screen (menu DORBEFEN_OQCT) with multiple test results enabled: Ctrl+Tab in a test result
    /// line's tested value opens the multiple test results screen; a result recorded there and OK with the
    /// average ticked puts the average into the line's tested value, sets the line's result (passed, P,
    /// within its limits 2 to 4) and colours the line (green); the update keeps the result with the test.
    /// </summary>
    public class MultipleTestResultsTransferTests
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_qualitycontrol_multi";

        /// <summary>
        /// Runs a user action such as key, cell, set or press through the static non-public Run
        /// method of SAPbouiCOM.Commands, found by reflection. The verb and its arguments are
        /// passed on unchanged, with the arguments as a List&lt;string&gt;.
        /// </summary>
        private static void Act(Gui.Application application, string verb, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, verb, new List<string>(args) });
        }

        /// <summary>
        /// Opens a new connection for each statement and disposes of it afterwards, so no
        /// connection stays open between steps.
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
        public void RecordedResultIsTransferredAndTheLinePassesInGreen()
        {
            FreshDatabase.Make("sbo_test_qualitycontrol_multi", "QualityControl.QualityControlTest", "QualityControl.TestProperty", "Configuration");
            // The flag is written straight into the configuration table before any screen is
            // opened.
            Sql(@"UPDATE ""@DORBEFEN_CONFIG"" SET ""U_EnableMultiTestRes"" = 'Y'");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            // Loading the UI assembly first puts its types into the app domain before the two
            // registration calls run.
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OQCT").LoadForm();
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("RmkTbx").Specific).Value = "Multi 1";
            form.Items.Item("1").Click();
            // The line is keyed to the DocEntry of the only header just added. It is for property
            // PH, with limits 2 and 4 and pass/fail T. The screen does not show it until the find
            // below reloads the test.
            Sql(@"INSERT INTO ""@DORBEFEN_QCT1"" (""DocEntry"", ""LineId"", ""U_LineNum"", ""U_PrpCode"", ""U_Expression"", ""U_RangeValueFrom"", ""U_RangeValueTo"", ""U_PassFail"") SELECT ""DocEntry"", 1, 1, 'PH', 'BT', 2, 4, 'T' FROM ""@DORBEFEN_OQCT""");
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("RmkTbx").Specific).Value = "Multi 1";
            form.Items.Item("1").Click();

            // Key code 9 with ctrl on row 1 of the tested value column opens the multiple test
            // results form.
            Act(application, "key", form.UniqueID, "QctTsRMtx", "tstValCol", "1", "9", "ctrl");
            // Row 1 of that form's matrix gets value 3 and instrument code INS1.
            Act(application, "cell", "DORBEFEN_QCTMulTsRs", "DataMtx", "Value", "1", "3");
            Act(application, "cell", "DORBEFEN_QCTMulTsRs", "DataMtx", "InsCode", "1", "INS1");
            Act(application, "set", "DORBEFEN_QCTMulTsRs", "AverageCbx", "Y");
            Act(application, "press", "DORBEFEN_QCTMulTsRs", "1");

            var line = form.DataSources.DBDataSources.Item("@DORBEFEN_QCT1");
            Assert.Equal("P", line.GetValue("U_PassFail", 0).Trim());
            // The average of the single value 3 is 3, which lies inside 2 to 4, hence P above. The
            // invariant culture reads the stored decimal point whatever the machine's culture is.
            Assert.Equal(3.0, double.Parse(line.GetValue("U_TestedValue", 0), System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal(0x008000, ((Gui.Matrix)form.Items.Item("QctTsRMtx").Specific).CommonSetting.GetCellFontColor(1, 1));
            Act(application, "press", form.UniqueID, "1");
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var read = new NpgsqlCommand(@"SELECT ""U_PassFail"" || ' ' || (SELECT COUNT(*) FROM ""@DORBEFEN_QCT9"" WHERE ""U_TestLineNo"" = 1 AND ""U_TestType"" = 'T' AND ""U_TestedValue"" = 3) FROM ""@DORBEFEN_QCT1""", db))
                    Assert.Equal("P 1", read.ExecuteScalar());
            }
        }
    }
}
