/*
 * Adds a QC test by remark and then writes a test result line with pass/fail T directly into the
 * database. It finds the test again so the line is loaded, sets the status to CL and presses OK.
 * The test then checks that the form is still in update mode and that the stored status has not
 * changed. The database named in Connection must match the one FreshDatabase.Make builds.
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
    /// The QC test screen (menu DORBEFEN_OQCT): a test set to closed while a test result line still has
    /// its result to be determined (T) asks first; answered No (the default), the update is stopped and
    /// the test stays open.
    /// </summary>
    public class QualityControlTestClosingTests
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_qualitycontrol_close";

        /// <summary>
        /// Runs a user action through the non-public static Run method of SAPbouiCOM.Commands,
        /// found by reflection.
        /// </summary>
        private static void Act(Gui.Application application, string verb, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, verb, new List<string>(args) });
        }

        [Fact]
        public void ClosingWithAResultToBeDeterminedIsStoppedWhenAnsweredNo()
        {
            FreshDatabase.Make("sbo_test_qualitycontrol_close", "QualityControl.QualityControlTest");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OQCT").LoadForm();
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("RmkTbx").Specific).Value = "Batch 7";
            form.Items.Item("1").Click();
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // The line is keyed to the DocEntry of the single test just added, so it exists
                // only in the database until the find below reloads it.
                using (var line = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_QCT1"" (""DocEntry"", ""LineId"", ""U_PrpCode"", ""U_PassFail"") SELECT ""DocEntry"", 1, 'PH', 'T' FROM ""@DORBEFEN_OQCT""", db))
                    line.ExecuteNonQuery();
            }

            // Finds the test by the same remark, which loads the inserted line into the screen.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("RmkTbx").Specific).Value = "Batch 7";
            form.Items.Item("1").Click();
            Act(application, "set", form.UniqueID, "StatusCmb", "CL");
            Act(application, "press", form.UniqueID, "1");

            // The update was stopped, so the form has not returned to OK mode.
            Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // The stored status is still CR, the value the add saved, not CL.
                using (var read = new NpgsqlCommand(@"SELECT ""U_Status"" FROM ""@DORBEFEN_OQCT""", db))
                    Assert.Equal("CR", read.ExecuteScalar());
            }
        }
    }
}
