/*
 * Checks the inspection results screen against a seeded PostgreSQL database holding one
 * maintenance order with three checklist lines, readings for two of those lines and one aspect
 * point. The constructor builds the database through FreshDatabase.Make and fills it over a direct
 * Npgsql connection. xUnit makes a new instance for each test, so the constructor and Dispose run
 * around every test. Both tests open the form, set the item and the show-entries flag in user data
 * sources, call the static LoadInspectionResults through reflection and then read the InspResDt
 * data table. The second test changes the seed before loading and ticks Completed through the
 * client's cell command.
 */
using System;
using System.Collections.Generic;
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

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// The inspection results screen (menu DORBEFEN_InspectionResults, form DORBEFEN_InspResults) on a
    /// database of its own holding a maintenance order's checklist lines (@DORBEFEN_OMTR, @DORBEFEN_MTR2),
    /// the inspection readings made for them (@DORBEFEN_OIRD) and the item's aspect points
    /// (@DORBEFEN_MIT6), installed by 001. The screen is opened behind the licence check,
    /// as its menu entry would open it once the licence is granted, and the results of an item are
    /// loaded as its Select button loads them.
    /// </summary>
    public class InspectionResultsTests : IDisposable
    {
        /// <summary>
        /// Uses the same database name that is given to FreshDatabase.Make, so the raw inserts and
        /// updates reach the data the screen reads.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_pm_insres";
        readonly Company company;

        public InspectionResultsTests()
        {
            company = FreshDatabase.Make("sbo_test_pm_insres", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.InspectionReading", "PlantMaintenance.MaintainableItem");
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var fill = new NpgsqlCommand(@"
INSERT INTO ""@DORBEFEN_OMTR"" (""DocEntry"", ""DocNum"") VALUES (7, 107);
INSERT INTO ""@DORBEFEN_MTR2"" (""DocEntry"", ""LineId"", ""U_LineNum"", ""U_MICode"", ""U_CheckCode"", ""U_Type"", ""U_CheckScope"", ""U_AspectPointId"",
  ""U_AspectPointDescription"", ""U_ConfidenceRating"", ""U_InspectionValue"", ""U_Findings"", ""U_InspStatus"", ""U_Completed"") VALUES
  (7, 1, 1, 'PUMP', 'CHK-T', 'IN', 'Bearing', 'AP1', 'Bearing temperature', 'V', 71.5, 'F1', 'O', 'N'),
  (7, 2, 2, 'PUMP', 'CHK-V', 'IN', 'Housing', 'AP2', 'Vibration', 'V', 0, '', 'O', 'N'),
  (7, 3, 3, 'FAN', 'CHK-T', 'IN', 'Bearing', 'AP1', 'Bearing temperature', 'V', 40, '', 'O', 'N');
INSERT INTO ""@DORBEFEN_OIRD"" (""DocEntry"", ""DocNum"", ""CreateDate"", ""UpdateDate"", ""U_MaintenanceOrder"", ""U_MaintenanceOrderCheckpointLineNum"",
  ""U_Date"", ""U_Time"", ""U_UoM"", ""U_MESIPCode"") VALUES
  (3, 33, CURRENT_DATE, NULL, '7', 1, CURRENT_DATE, 930, 'C', 'MES1'),
  (4, 34, CURRENT_DATE, NULL, '7', 3, CURRENT_DATE, 1000, 'C', 'MES1');
INSERT INTO ""@DORBEFEN_MIT6"" (""Code"", ""LineId"", ""U_AspectPointId"", ""U_Aspect"", ""U_AspectDescription"", ""U_PointId"", ""U_PointDescription"",
  ""U_PointType"", ""U_PointTypeDescription"", ""U_NominalValue"") VALUES
  ('PUMP', 1, 'AP1', 'TEMP', 'Temperature', 'P1', 'Drive end bearing', 'PT', 'Bearing point', 70);", db))
                    fill.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            // Disconnects the Company made in the constructor once each test has run.
            company.Disconnect();
        }

        [Fact]
        public void TheItemsInspectedCheckpointsAreListedWithTheirReadingAndAspectPoint()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly ui = Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_InspResults").LoadForm();
            form.DataSources.UserDataSources.Item("MiCode").ValueEx = "PUMP";
            form.DataSources.UserDataSources.Item("ShowEnt").ValueEx = "Y";
            // It is invoked with a null target, so LoadInspectionResults is static and takes the
            // form as its only argument.
            ui.GetType("CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionResults.InspectionResultsTools")
                .GetMethod("LoadInspectionResults").Invoke(null, new object[] { form });

            Gui.DataTable rows = form.DataSources.DataTables.Item("InspResDt");
            Assert.Equal(1, rows.Rows.Count);
            Assert.Equal("1", form.DataSources.UserDataSources.Item("NoOfEnt").ValueEx);
            // Trace: time 930 shows as 9:30, and the aspect TEMP and the point description come
            // from PUMP's AP1 row. 33 is the reading's DocNum, not its DocEntry 3, and 7 and 107
            // are the order's DocEntry and DocNum. The value is formatted with the invariant
            // culture, so 71.5 keeps its dot on any machine.
            Assert.Equal("CHK-T|9:30|TEMP|Drive end bearing|V|71.5|33|7|107",
                string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}", rows.GetValue("CheckPointCode", 0), rows.GetValue("Time", 0),
                    rows.GetValue("Aspect", 0), rows.GetValue("PointDecription", 0), rows.GetValue("ConfidenceRating", 0),
                    Convert.ToDouble(rows.GetValue("Value", 0)).ToString(System.Globalization.CultureInfo.InvariantCulture),
                    rows.GetValue("InspDocument", 0), rows.GetValue("MoDocEntry", 0), rows.GetValue("MoDocNum", 0)));
        }

        [Fact]
        public void TickingCompletedOnARowWithoutRatingGivesItTheOkRating()
        {
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var clear = new NpgsqlCommand(@"UPDATE ""@DORBEFEN_MTR2"" SET ""U_ConfidenceRating"" = '' WHERE ""LineId"" = 1", db))
                    clear.ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly ui = Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_InspResults").LoadForm();
            form.DataSources.UserDataSources.Item("MiCode").ValueEx = "PUMP";
            form.DataSources.UserDataSources.Item("ShowEnt").ValueEx = "Y";
            ui.GetType("CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionResults.InspectionResultsTools")
                .GetMethod("LoadInspectionResults").Invoke(null, new object[] { form });
            // The cell arguments are form, matrix, column, row and value. Matrix row 1 is the data
            // table's row 0, which is read below.
            run.Invoke(null, new object[] { application, "cell", new List<string> { form.UniqueID, "InspResMtx", "Completed", "1", "Y" } });

            Gui.DataTable rows = form.DataSources.DataTables.Item("InspResDt");
            // V is the rating the row gets because its rating was empty when Completed was ticked.
            Assert.Equal("Y|V", rows.GetValue("Completed", 0) + "|" + rows.GetValue("ConfidenceRating", 0));
        }
    }
}
