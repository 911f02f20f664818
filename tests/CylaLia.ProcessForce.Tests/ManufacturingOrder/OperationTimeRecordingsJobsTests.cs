// The operation time recording screen (menu DORBEFEN_86) on a database of its own: ticking "Use resource
// calendar" in add mode sets a line's working hours to the part of its start..end that the resource's
// calendar allows.
using System;
using System.Globalization;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    public class OperationTimeRecordingsJobsTests
    {
        static Gui.Application StartClient()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            return application;
        }

        [Fact]
        public void TickingTheResourceCalendarSetsALinesWorkingHoursToTheCalendarsHours()
        {
            FreshDatabase.Make("sbo_test_s17otr_cal", "OperationTimeRecordings", "Calendars");
            var calendar = new ResourceCalendar(string.Empty);
            calendar.Code = "SAW";
            calendar.Name = "SAW";
            calendar.U_ResourceCode = "SAW";
            calendar.WorkingHours.U_Day = "MON";
            calendar.WorkingHours.U_FromTime = new DateTime(1899, 12, 30, 8, 0, 0);
            calendar.WorkingHours.U_ToTime = new DateTime(1899, 12, 30, 12, 0, 0);
            calendar.WorkingHours.Add();
            calendar.WorkingHours.U_Day = "TUE";
            calendar.WorkingHours.U_FromTime = new DateTime(1899, 12, 30, 9, 0, 0);
            calendar.WorkingHours.U_ToTime = new DateTime(1899, 12, 30, 12, 0, 0);
            Assert.True(calendar.Add() == 0, calendar.ErrorDescription);
            StartClient();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_86").LoadForm();
            var lines = form.DataSources.DBDataSources.Item("@DORBEFEN_OTR1");
            lines.InsertRecord(0);
            lines.SetValue("U_RscCode", 0, "SAW");
            lines.SetValue("U_StartDate", 0, "20261214");
            lines.SetValue("U_StartTime", 0, "900");
            lines.SetValue("U_EndDate", 0, "20261215");
            lines.SetValue("U_EndTime", 0, "1030");
            form.DataSources.UserDataSources.Item("rscUDS").Value = "N";

            // Ticked: Monday 9:00-12:00 and Tuesday 9:00-10:30 of the calendar, in seconds.
            form.Items.Item("useRscCbx").Click();
            Assert.Equal("Y", form.DataSources.UserDataSources.Item("rscUDS").Value);
            Assert.Equal(16200.0, double.Parse(lines.GetValue("U_WorkingHours", 0), CultureInfo.InvariantCulture));
        }
    }
}
