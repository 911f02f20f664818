// The PM schedule screen's Run button (a manually triggered schedule, in OK mode): each time based
// serviced item line that is due gets one maintenance order, and the line moves on by its frequency.
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// Builds and adds the schedule through the API document, loads it on the form by a search on
    /// its remark, and only then clicks Run from the form.
    /// </summary>
    public class PMScheduleRunTests
    {
        [Fact]
        public void RunMakesAnOrderForTheDueLineAndMovesItsRequiredDate()
        {
            FreshDatabase.Make("sbo_test_plantmaintenance_pmsrun", "PlantMaintenance", "CommonMasterData");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            // Creates the schedule document through the factory with an empty first argument, then
            // sets the current task line and serviced item line through their properties.
            ISchedule schedule = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
            schedule.U_Remarks = "Pump oil run";
            schedule.U_ManualTrigger = YesNoType.Yes;
            schedule.Tasks.U_TaskCode = "OILCHK";
            schedule.ServicedMIs.U_MICode = "PUMP1";
            schedule.ServicedMIs.U_TimeBased = "Y";
            // The line starts on 1 January 2025 at 08:00, repeats every 1 Mon, and warns 5 Day
            // ahead.
            schedule.ServicedMIs.U_StartingDate = new DateTime(2025, 1, 1);
            schedule.ServicedMIs.U_StartingTime = new DateTime(2025, 1, 1, 8, 0, 0);
            schedule.ServicedMIs.U_PerformEvery = 1;
            schedule.ServicedMIs.U_PerformEveryType = "Mon";
            schedule.ServicedMIs.U_FreqWarning = 5;
            schedule.ServicedMIs.U_FreqWarningType = "Day";
            // Derives the line's trigger and required dates from these frequency fields before Add
            // stores them.
            schedule.ServicedMIs.CalculateTriggerAndRequredDate(false);
            // Add must return 0; otherwise the document's error description is the failure
            // message.
            Assert.True(schedule.Add() == 0, schedule.ErrorDescription);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OPMS").LoadForm();
            // Searches by the remark to load the added schedule. The form must reach OK mode
            // before RunBtn is clicked.
            application.ActivateMenuItem("1281");
            form.DataSources.DBDataSources.Item("@DORBEFEN_OPMS").SetValue("U_Remarks", 0, "Pump oil run");
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            form.Items.Item("RunBtn").Click();

            // Joins every status message into the failure text, so an unexpected error is shown in
            // full.
            Assert.True(messages.TrueForAll(m => !m.StartsWith("smt_Error")), string.Join(" | ", messages));
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_plantmaintenance_pmsrun"))
            {
                db.Open();
                // COUNT(*) OVER () puts the total number of joined order-and-task rows on each
                // row, so a value of 1 means one order with one task line for this schedule.
                var order = new NpgsqlCommand(@"SELECT O.""DocEntry"", O.""U_MICode"", O.""U_SchStartDate"", T.""U_TaskCode"", COUNT(*) OVER ()
                    FROM ""@DORBEFEN_OMTR"" O JOIN ""@DORBEFEN_MTR1"" T ON T.""DocEntry"" = O.""DocEntry"" WHERE O.""U_PMSchedule"" = @code", db);
                order.Parameters.AddWithValue("code", schedule.Code);
                int docEntry;
                using (var read = order.ExecuteReader())
                {
                    Assert.True(read.Read());
                    docEntry = read.GetInt32(0);
                    Assert.Equal("PUMP1", read.GetString(1));
                    // The order's scheduled start is 1 February 2025, one month after the 1
                    // January 2025 start.
                    Assert.Equal(new DateTime(2025, 2, 1), read.GetDateTime(2));
                    Assert.Equal("OILCHK", read.GetString(3));
                    Assert.Equal(1L, read.GetInt64(4));
                }
                var line = new NpgsqlCommand(@"SELECT ""U_RequiredDate"", ""U_LastMODocEntry"" FROM ""@DORBEFEN_PMS1"" WHERE ""Code"" = @code", db);
                line.Parameters.AddWithValue("code", schedule.Code);
                using (var read = line.ExecuteReader())
                {
                    Assert.True(read.Read());
                    // The line's required date after the run is 1 March 2025, one month past the
                    // order's start of 1 February.
                    Assert.Equal(new DateTime(2025, 3, 1), read.GetDateTime(0));
                    // Convert.ToInt32 lets the stored U_LastMODocEntry match the order's DocEntry
                    // whatever numeric type the reader returns.
                    Assert.Equal(docEntry, Convert.ToInt32(read.GetValue(1)));
                }
            }
        }
    }
}
