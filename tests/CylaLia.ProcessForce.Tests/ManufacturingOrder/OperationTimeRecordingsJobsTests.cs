// The operation time recording screen (menu DORBEFEN_86) on a database of its own: ticking "Use resource
// calendar" in add mode sets a line's working hours to the part of its start..end that the resource's
// calendar allows. A recording of a manufacturing order's operation is added through the screen's item handler,
// and copied to an adjustment (Copy To) that is added on the adjustment screen.
using System;
using System.Globalization;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// Each test makes its own database and then starts the client through StartClient.
    /// </summary>
    public class OperationTimeRecordingsJobsTests
    {
        /// <summary>
        /// Connects to the running client, registers the application in ConnectionHolder, loads the
        /// UI assembly and registers its event handlers. Returns the application for tests that
        /// need its events or menus.
        /// </summary>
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
            // The Calendars tables are added so that a resource calendar can be saved.
            FreshDatabase.Make("sbo_test_manufacturingorder_cal", "OperationTimeRecordings", "Calendars");
            // The calendar is tied to resource SAW, the same resource as the line below.
            var calendar = new ResourceCalendar(string.Empty);
            calendar.Code = "SAW";
            calendar.Name = "SAW";
            calendar.U_ResourceCode = "SAW";
            // MON allows 08:00 to 12:00. Only the time of day of U_FromTime and U_ToTime enters
            // the expected total.
            calendar.WorkingHours.U_Day = "MON";
            calendar.WorkingHours.U_FromTime = new DateTime(1899, 12, 30, 8, 0, 0);
            calendar.WorkingHours.U_ToTime = new DateTime(1899, 12, 30, 12, 0, 0);
            calendar.WorkingHours.Add();
            // After WorkingHours.Add, these fields fill a second row: TUE, 09:00 to 12:00.
            calendar.WorkingHours.U_Day = "TUE";
            calendar.WorkingHours.U_FromTime = new DateTime(1899, 12, 30, 9, 0, 0);
            calendar.WorkingHours.U_ToTime = new DateTime(1899, 12, 30, 12, 0, 0);
            Assert.True(calendar.Add() == 0, calendar.ErrorDescription);
            // The client is started only after the calendar is saved, so the screen can read it.
            StartClient();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_86").LoadForm();
            var lines = form.DataSources.DBDataSources.Item("@DORBEFEN_OTR1");
            lines.InsertRecord(0);
            lines.SetValue("U_RscCode", 0, "SAW");
            lines.SetValue("U_StartDate", 0, "20261214");
            // The start is 09:00, after Monday's 08:00 opening, so Monday counts only from 09:00.
            lines.SetValue("U_StartTime", 0, "900");
            lines.SetValue("U_EndDate", 0, "20261215");
            lines.SetValue("U_EndTime", 0, "1030");
            // The box is preset to N, so the click below ticks it.
            form.DataSources.UserDataSources.Item("rscUDS").Value = "N";

            // Ticked: Monday 9:00-12:00 and Tuesday 9:00-10:30 of the calendar, in seconds.
            form.Items.Item("useRscCbx").Click();
            Assert.Equal("Y", form.DataSources.UserDataSources.Item("rscUDS").Value);
            // 3 h × 3600 = 10800 for Monday, plus 1.5 h × 3600 = 5400 for Tuesday, gives 16200.
            // The time outside the calendar rows is not counted.
            Assert.Equal(16200.0, double.Parse(lines.GetValue("U_WorkingHours", 0), CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Opens a separate PostgreSQL connection for each call and returns ExecuteScalar's result:
        /// the first column of the first row, or null when no row matches. The connection and
        /// command are disposed on return.
        /// </summary>
        static object Read(string database, string sql)
        {
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + database))
            {
                db.Open();
                using (var read = new NpgsqlCommand(sql, db))
                    return read.ExecuteScalar();
            }
        }

        [Fact]
        public void ARecordingOfAnOrdersOperationIsAddedThroughTheScreen()
        {
            // Only the time recording tables are used; the order fields on the line are plain
            // values, with no order in the database.
            FreshDatabase.Make("sbo_test_manufacturingorder_add", "OperationTimeRecordings");
            Gui.Application application = StartClient();
            var messages = new System.Collections.Generic.List<string>();
            // Keeps only the message text, so the assertion can look for the success message
            // itself.
            application.StatusBarEvent += (text, type) => messages.Add(text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_86").LoadForm();
            var lines = form.DataSources.DBDataSources.Item("@DORBEFEN_OTR1");
            lines.InsertRecord(0);
            // Each entry is field=value and is split on '='. None of these values contains '=', so
            // index 0 is the field and index 1 is the value.
            foreach (var field in new[] { "U_BaseEntry=7", "U_BaseDocNum=17", "U_BaseLineNum=3", "U_OprCode=CUT", "U_RscCode=SAW", "U_TimeType=R",
                "U_NrOfResources=1", "U_StartDate=20261214", "U_StartTime=800", "U_EndDate=20261214", "U_EndTime=930", "U_WorkingHours=5400" })
                lines.SetValue(field.Split('=')[0], 0, field.Split('=')[1]);
            ((Gui.Matrix)form.Items.Item("lines").Specific).LoadFromDataSource();
            // Item 1 adds the recording through the screen's item handler.
            form.Items.Item("1").Click();

            Assert.Contains("Operation completed successfully.", messages);
            // After a successful add, the form stays in add mode, ready for a new record.
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            // CONCAT_WS joins the stored columns with spaces. The 5400 seconds are the 90 minutes
            // from 08:00 to 09:30.
            Assert.Equal("7 17 3 CUT SAW 5400", Read("sbo_test_manufacturingorder_add", @"SELECT CONCAT_WS(' ', ""U_BaseEntry"", ""U_BaseDocNum"", ""U_BaseLineNum"", ""U_OprCode"", ""U_RscCode"", ""U_WorkingHours"") FROM ""@DORBEFEN_OTR1"""));
        }

        [Fact]
        public void ARecordingCopiedToAnAdjustmentIsAddedThere()
        {
            FreshDatabase.Make("sbo_test_manufacturingorder_adj2", "OperationTimeRecordings", "OperationTimeRecordingsAdjustment");
            Gui.Application application = StartClient();
            // The recording form is opened first so that its default series can be given to the
            // API document.
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_86").LoadForm();
            var recording = (IOperationTimeRecording)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording);
            recording.Series = int.Parse(form.DataSources.DBDataSources.Item("@DORBEFEN_OOTR").GetValue("Series", 0).Trim());
            recording.U_DocDate = new DateTime(2026, 12, 14);
            recording.Lines.SetCurrentLine(0);
            recording.Lines.U_BaseEntry = 7;
            recording.Lines.U_BaseDocNum = "17";
            recording.Lines.U_BaseLineNum = 3;
            recording.Lines.U_OprCode = "CUT";
            recording.Lines.U_RscCode = "SAW";
            recording.Lines.U_TimeType = RecordingTimeType.Run;
            recording.Lines.U_NrOfResources = 2;
            // 90 minutes are stored as 5400 seconds, the value the final query expects.
            recording.Lines.U_WorkingHours = TimeSpan.FromMinutes(90);
            Assert.True(recording.Add() == 0, recording.ErrorDescription);

            // Switches to find mode so the recording can be searched by its number below.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = recording.DocNum.ToString();
            form.Items.Item("1").Click();
            // Calls the client's non-public command runner to set CpyTo to TOADT on the found
            // recording. This opens the adjustment form, which the next line reads as the active
            // form.
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "set", new System.Collections.Generic.List<string> { form.UniqueID, "CpyTo", "TOADT" } });
            Gui.Form adjustment = application.Forms.ActiveForm;
            // TypeEx confirms that the active form is the adjustment screen, not the recording
            // screen.
            Assert.Equal("DORBEFEN_OperTRecAdj", adjustment.TypeEx);
            // Item 1 on the adjustment form adds the copied document.
            adjustment.Items.Item("1").Click();

            // On the adjustment line, U_BaseEntry holds the recording's DocEntry, while the
            // order's entry 7 and number 17 move to U_MORDocEntry and U_MORDocNum. The recording's
            // base line number 3 is not among the columns read.
            Assert.Equal(recording.DocEntry + " 7 17 CUT SAW 2 5400", Read("sbo_test_manufacturingorder_adj2", @"SELECT CONCAT_WS(' ', ""U_BaseEntry"", ""U_MORDocEntry"", ""U_MORDocNum"", ""U_OprCode"", ""U_RscCode"", ""U_NrOfResources"", ""U_WorkingHours"") FROM ""@DORBEFEN_ATR1"""));
        }
    }
}
