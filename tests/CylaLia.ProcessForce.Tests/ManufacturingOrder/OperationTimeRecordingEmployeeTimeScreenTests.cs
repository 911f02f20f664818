// The employee time screen of an operation time recording (form type DORBEFEN_EmplTimeRec, its form XML): opened
// for the selected line of a recording, it shows that line's employees and, on recalculation, the first start,
// the last end and the employees' total working time; its OK writes the employees back to the recording's screen
// and, when asked to, the line's start, end and working hours from them (with no employee the line keeps its own);
// a team picked gives its chargehand and each member a row.
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// Drives the recording form (DORBEFEN_86) and its employee time screen through a live client
    /// connection. The first test builds two employees on one line, opens the screen, and checks
    /// the recalculated total and the start, end and working hours saved into the line. Employees
    /// prepares a fresh database (with the Teams module), runs a caller's SQL, builds a one-line
    /// recording timed 08:00 to 12:00 with no employees, opens the screen, and hands back the
    /// screen, the client and the recording form. The other two tests use it: one to save with no
    /// employee, one to pick a team.
    /// </summary>
    public class OperationTimeRecordingEmployeeTimeScreenTests
    {
        [Fact]
        public void TheEmployeesTimesGiveTheTotalAndTheLinesStartEndAndWorkingHours()
        {
            FreshDatabase.Make("sbo_test_mo_otr_empl", "OperationTimeRecordings");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly ui = Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form recordingForm = FormDispatcher.Dispatch("DORBEFEN_86").LoadForm();
            var recording = (IOperationTimeRecording)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording);
            recording.LoadFromForm(recordingForm);
            recording.Lines.SetCurrentLine(0);
            recording.Lines.U_LineNum = 1;
            recording.Lines.U_RscCode = "SAW";
            foreach (var employee in new[] { Tuple.Create(7, 8, 0, 12, 0), Tuple.Create(9, 9, 30, 16, 0) })
            {
                // The last line is filled each pass and Add appends the next one, so two employees
                // end with one empty line after them.
                recording.EmployeeTimeRecords.SetCurrentLine(recording.EmployeeTimeRecords.Count - 1);
                recording.EmployeeTimeRecords.U_BaseLine = 1;
                recording.EmployeeTimeRecords.U_EmplID = employee.Item1;
                recording.EmployeeTimeRecords.U_DateFrom = new DateTime(2026, 12, 14);
                // The date 1899-12-30 is the OLE Automation zero date; only the hour and minute
                // are meant.
                recording.EmployeeTimeRecords.U_TimeFrom = new DateTime(1899, 12, 30, employee.Item2, employee.Item3, 0);
                recording.EmployeeTimeRecords.U_DateTo = new DateTime(2026, 12, 14);
                recording.EmployeeTimeRecords.U_TimeTo = new DateTime(1899, 12, 30, employee.Item4, employee.Item5, 0);
                recording.EmployeeTimeRecords.Add();
            }
            recording.LoadToForm(recordingForm);
            ((Gui.Matrix)recordingForm.Items.Item("lines").Specific).SelectRow(1, true, false);

            // The string is spelled exactly as the recording handler's member; GetMethod is
            // case-sensitive and gives null for any other spelling, which would make the Invoke
            // fail.
            ui.GetType("CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings.OperationTimeRecordingContextEventHandler")
                .GetMethod("LoadEmployeeTimeREcordingForm", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { recordingForm, Gui.BoFormMode.fm_OK_MODE });
            // ChildFrmID on the parent carries the UniqueID of the screen the handler opened.
            Gui.Form employees = application.Forms.Item(recordingForm.DataSources.UserDataSources.Item("ChildFrmID").ValueEx);
            Assert.Equal("DORBEFEN_EmplTimeRec", employees.TypeEx);
            // Two employee rows plus one empty row.
            Assert.Equal(3, employees.DataSources.DBDataSources.Item("@DORBEFEN_OTR2").Size);

            employees.Items.Item("btnRecalc").Click();
            // Employee 7 gives 4 h and employee 9 gives 6.5 h, so the total is 10:30:00.
            Assert.Equal("10:30:00", employees.DataSources.UserDataSources.Item("TotDur").ValueEx);

            employees.DataSources.UserDataSources.Item("SveResTme").ValueEx = "Y";
            employees.Items.Item("btnSave").Click();
            Gui.DBDataSource line = recordingForm.DataSources.DBDataSources.Item("@DORBEFEN_OTR1");
            Assert.Equal("20261214", line.GetValue("U_StartDate", 0).Trim());
            Assert.Equal("800", line.GetValue("U_StartTime", 0).Trim());
            Assert.Equal("20261214", line.GetValue("U_EndDate", 0).Trim());
            Assert.Equal("1600", line.GetValue("U_EndTime", 0).Trim());
            // The working hours are stored in seconds: 10.5 h gives 37800.
            Assert.Equal(TimeSpan.FromHours(10.5).TotalSeconds.ToString(), line.GetValue("U_WorkingHours", 0).Trim());
        }

        /// <summary>The employee time screen of a recording's one line (SAW, 14.12. 08:00 to 12:00) with no employees yet.</summary>
        static Gui.Form Employees(string database, string rows, out Gui.Application application, out Gui.Form recordingForm)
        {
            // rows is run as a single query before the client starts; callers with nothing to
            // insert pass SELECT 1.
            Company company = FreshDatabase.Make(database, "OperationTimeRecordings", "Teams");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(rows);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly ui = Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            recordingForm = FormDispatcher.Dispatch("DORBEFEN_86").LoadForm();
            var recording = (IOperationTimeRecording)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording);
            recording.LoadFromForm(recordingForm);
            recording.Lines.SetCurrentLine(0);
            recording.Lines.U_LineNum = 1;
            recording.Lines.U_RscCode = "SAW";
            // These times are the line's own; the no-employee test expects them to survive a save.
            recording.Lines.U_StartDate = new DateTime(2026, 12, 14);
            recording.Lines.U_StartTime = new DateTime(1899, 12, 30, 8, 0, 0);
            recording.Lines.U_EndDate = new DateTime(2026, 12, 14);
            recording.Lines.U_EndTime = new DateTime(1899, 12, 30, 12, 0, 0);
            recording.LoadToForm(recordingForm);
            ((Gui.Matrix)recordingForm.Items.Item("lines").Specific).SelectRow(1, true, false);

            ui.GetType("CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings.OperationTimeRecordingContextEventHandler")
                .GetMethod("LoadEmployeeTimeREcordingForm", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { recordingForm, Gui.BoFormMode.fm_OK_MODE });
            // The screen is found through the UniqueID that the handler left in the parent's
            // ChildFrmID.
            return application.Forms.Item(recordingForm.DataSources.UserDataSources.Item("ChildFrmID").ValueEx);
        }

        [Fact]
        public void SavingTheLinesTimesWithNoEmployeeClosesTheScreenAndKeepsTheLinesOwnTimes()
        {
            // SELECT 1 changes nothing, so the line has no employees and no team exists.
            Gui.Form employees = Employees("sbo_test_mo_otr_empl_none", "SELECT 1", out Gui.Application application, out Gui.Form recordingForm);
            // The id is kept beforehand so the screen can be looked up again once it has closed.
            string uid = employees.UniqueID;

            employees.DataSources.UserDataSources.Item("SveResTme").ValueEx = "Y";
            employees.Items.Item("btnSave").Click();

            // Forms.Item throws for an id no longer open, so the throw shows that save closed the
            // screen.
            Assert.ThrowsAny<Exception>(() => application.Forms.Item(uid));
            Gui.DBDataSource line = recordingForm.DataSources.DBDataSources.Item("@DORBEFEN_OTR1");
            // 20261214 and 1200 are the line's own start date and end time set in Employees; with
            // no employee there is nothing to replace them.
            Assert.Equal("20261214", line.GetValue("U_StartDate", 0).Trim());
            Assert.Equal("1200", line.GetValue("U_EndTime", 0).Trim());
        }

        [Fact]
        public void ATeamPickedGivesItsChargehandAndEachMemberARowBeforeTheEmptyOne()
        {
            // Team NIGHT (Code '1') has chargehand 5 and members 7 and 9 on rows 1 and 2.
            Gui.Form employees = Employees("sbo_test_mo_otr_empl_team",
                "INSERT INTO \"@DORBEFEN_OTEM\" (\"Code\", \"Name\", \"U_TeamCode\", \"U_TeamChargehandId\") VALUES ('1', '1', 'NIGHT', 5); " +
                "INSERT INTO \"@DORBEFEN_TEM1\" (\"Code\", \"LineId\", \"U_TeamCode\", \"U_EmpId\") VALUES ('1', 1, 'NIGHT', 7), ('1', 2, 'NIGHT', 9)",
                out Gui.Application application, out Gui.Form recordingForm);

            // Picks the value "1", the team row's Code, in the TeamCdeET field through the
            // client's non-public Commands.Run.
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "choose", new List<string> { employees.UniqueID, "TeamCdeET", "1" } });

            Gui.DBDataSource rows = employees.DataSources.DBDataSources.Item("@DORBEFEN_OTR2");
            var ids = new List<string>();
            // Every row is read, including the trailing empty one.
            for (int i = 0; i < rows.Size; i++) ids.Add(rows.GetValue("U_EmplID", i).Trim());
            // The ids are ["5", "7", "9", ""], so the join ends with a space: the chargehand comes
            // first, then the members in row order, then the empty row.
            Assert.Equal("5 7 9 ", string.Join(" ", ids));
        }
    }
}
