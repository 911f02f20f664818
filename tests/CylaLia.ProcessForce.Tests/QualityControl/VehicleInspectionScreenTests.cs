/*
 * Checks that the vehicle inspection screen fills each check's reason combo boxes from the
 * @DORBEFEN_OCVC rows flagged for that check. The constructor builds the test database through
 * FreshDatabase.Make. It then replaces every reason row over a direct Npgsql connection. The test
 * connects the UI API, registers the event handlers, opens the form through its menu dispatch and
 * reads the combo boxes' valid values. Dispose disconnects the company that the constructor
 * opened.
 */
using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using static CylaLia.Core.UI.UIInitializator;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The vehicle inspection screen (menu DORBEFEN_VIC, form DORBEFEN_VehInsp): each check's reason
    /// combo boxes offer the vehicle inspection reasons (@DORBEFEN_OCVC) marked for that check, on a database
    /// of its own with 001's vehicle inspection objects. The screen is opened behind the licence check, as its
    /// menu entry would open it.
    /// </summary>
    public class VehicleInspectionScreenTests : IDisposable
    {
        /// <summary>
        /// The database name matches the one passed to FreshDatabase.Make below, so the reason rows
        /// written here land in the same database the screen reads.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_qc_vehinsp_reasons";
        readonly Company company;

        public VehicleInspectionScreenTests()
        {
            company = FreshDatabase.Make("sbo_test_qc_vehinsp_reasons", "VehicleInspection");
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // Deleting first leaves exactly these two reasons, whatever rows were there
                // before. OIL is flagged only for U_ChSpills and U_Rubbish, WARM only for U_Temp,
                // and every other check flag is 'N'.
                using (var reset = new NpgsqlCommand(@"DELETE FROM ""@DORBEFEN_OCVC"";
                    INSERT INTO ""@DORBEFEN_OCVC"" (""Code"", ""Name"", ""U_RsnCode"", ""U_RsnName"", ""U_ChSpills"", ""U_Rubbish"", ""U_SpProd"", ""U_OdorInsp"", ""U_PestInsp"", ""U_PgInsp"", ""U_Temp"")
                    VALUES ('1', '1', 'OIL', 'Oil on the floor', 'Y', 'Y', 'N', 'N', 'N', 'N', 'N'),
                           ('2', '2', 'WARM', 'Cooling off', 'N', 'N', 'N', 'N', 'N', 'N', 'Y')", db))
                    reset.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void EachCheckOffersTheReasonsMarkedForIt()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_VIC").LoadForm();

            // Only OIL has U_ChSpills = 'Y', so the box holds one value: the reason code as value
            // and the reason name as description.
            var chemical = ((Gui.ComboBox)form.Items.Item("ChSpCbx2").Specific).ValidValues;
            Assert.Equal(1, chemical.Count);
            Assert.Equal("OIL", chemical.Item(0).Value);
            Assert.Equal("Oil on the floor", chemical.Item(0).Description);
            // RubCbx1 gets only OIL and TempCbx2 gets WARM. PeInCbx3 stays empty because neither
            // row sets its other flags to 'Y'.
            Assert.Equal(1, ((Gui.ComboBox)form.Items.Item("RubCbx1").Specific).ValidValues.Count);
            Assert.Equal("WARM", ((Gui.ComboBox)form.Items.Item("TempCbx2").Specific).ValidValues.Item(0).Value);
            Assert.Equal(0, ((Gui.ComboBox)form.Items.Item("PeInCbx3").Specific).ValidValues.Count);
        }
    }
}
