/*
 * Sets up a database with two effective meter types, each with its own meter unit. It then checks
 * that choosing a type in the report's combo writes that type's unit into the MeterUnit user data
 * source. The combo is given the two codes by hand before any choice is made. Two choices in turn
 * show that each change updates the unit, not only the first.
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
    /// The effective meter readings history (form DORBEFEN_EfMetReads) and its item handler: choosing
    /// a meter type in the report's combo shows that type's meter unit (@DORBEFEN_OEMT, installed by
    /// 001) before the history reloads. The combo's value is offered as the handler's own fill offers
    /// the item's meter types.
    /// </summary>
    public class EffectiveMeterReadingsMeterTypeTests : IDisposable
    {
        /// <summary>
        /// Must name the same database that FreshDatabase.Make creates in the constructor, since
        /// the seed rows go in over this connection.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_pm_efmtyp";
        readonly Company company;

        public EffectiveMeterReadingsMeterTypeTests()
        {
            company = FreshDatabase.Make("sbo_test_pm_efmtyp", "PlantMaintenance.EffectiveMeterType");
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // RUNH carries unit 3 and KM carries unit 5; these are the values the test expects
                // back.
                using (var fill = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_OEMT"" (""Code"", ""Name"", ""U_TypeName"", ""U_MeterUnit"") VALUES
  ('RUNH', 'RUNH', 'Running hours', '3'), ('KM', 'KM', 'Distance', '5');", db))
                    fill.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void ChoosingAMeterTypeShowsItsMeterUnit()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form report = FormDispatcher.Dispatch("DORBEFEN_EfMetReads").LoadForm();
            var types = ((Gui.ComboBox)report.Items.Item("MetTypeCmb").Specific).ValidValues;
            types.Add("RUNH", "RUNH");
            types.Add("KM", "KM");

            // Commands.Run is a non-public static method of the client library. Called with a
            // command name and its arguments, it drives the screen the way a user's input would,
            // so the combo's item handler runs.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            run.Invoke(null, new object[] { application, "set", new List<string> { report.UniqueID, "MetTypeCmb", "KM" } });
            // KM is chosen first and RUNH second: the second assert fails if the unit stays at 5
            // from the first choice.
            Assert.Equal("5", report.DataSources.UserDataSources.Item("MeterUnit").ValueEx);
            run.Invoke(null, new object[] { application, "set", new List<string> { report.UniqueID, "MetTypeCmb", "RUNH" } });
            Assert.Equal("3", report.DataSources.UserDataSources.Item("MeterUnit").ValueEx);
        }
    }
}
