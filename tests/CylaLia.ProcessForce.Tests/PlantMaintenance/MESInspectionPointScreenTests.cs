using System;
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
    /// The MES inspection point screen (form DORBEFEN_MESInspPoint over @DORBEFEN_OMIP) on a database of
    /// its own with 001's MES inspection point, maintainable item and inspection reading objects. The
    /// screen is opened behind the licence check; a point found by its code shows the maintainable item
    /// whose inspection points name it, and the client's Remove is refused while that item names it.
    /// </summary>
    public class MESInspectionPointScreenTests : IDisposable
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_pm_mesip";
        readonly Company company;

        public MESInspectionPointScreenTests()
        {
            company = FreshDatabase.Make("sbo_test_pm_mesip", "PlantMaintenance.Inspection.MESInspectionPointTable",
                "PlantMaintenance.MaintainableItem", "PlantMaintenance.InspectionReading");
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var insert = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_OMIP"" (""Code"", ""Name"", ""U_Description"") VALUES ('TEMP1', 'TEMP1', 'Oil temperature'), ('TEMP2', 'TEMP2', 'Water temperature');
                    INSERT INTO ""@DORBEFEN_MIT4"" (""Code"", ""LineId"", ""U_PointId"", ""U_MESIPCode"") VALUES ('PUMP1', 1, 'P1', 'TEMP1')", db))
                    insert.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void AFoundPointShowsTheItemThatNamesItAndIsNotRemovedWhileNamed()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("MESInspectionPoint").LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("CodeTbx").Specific).Value = "TEMP1";
            form.Items.Item("1").Click();

            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("Oil temperature", form.DataSources.DBDataSources.Item("@DORBEFEN_OMIP").GetValue("U_Description", 0).Trim());
            Assert.Equal("PUMP1", form.DataSources.UserDataSources.Item("MICodeDS").ValueEx);

            application.ActivateMenuItem("1283");
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);

            // The remove's confirmation brings forward the form of the last right-click menu (a refused
            // right click of an earlier screen leaves its id): the user goes back to this screen.
            form.Select();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("CodeTbx").Specific).Value = "TEMP2";
            form.Items.Item("1").Click();
            Assert.Equal("", form.DataSources.UserDataSources.Item("MICodeDS").ValueEx);
            application.ActivateMenuItem("1283");
            Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, form.Mode);

            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var count = new NpgsqlCommand(@"SELECT string_agg(""Code"", ',' ORDER BY ""Code"") FROM ""@DORBEFEN_OMIP""", db))
                    Assert.Equal("TEMP1", count.ExecuteScalar());
            }
        }
    }
}
