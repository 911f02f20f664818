// The employee time screen of an operation time recording adjustment (form type DORBEFEN_OprTRecAdjE, its form
// XML): opened for the selected line of an adjustment, it shows that line's employees and, on recalculation, the first start,
// the last end and the employees' total working time; its OK writes the employees back to the adjustment's screen
// and, when asked to, the line's start, end and working hours from them.
using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    public class OperationTimeRecordingAdjustmentEmployeeTimeScreenTests
    {
        [Fact]
        public void TheEmployeesTimesGiveTheTotalAndTheAdjustedLinesStartEndAndWorkingHours()
        {
            FreshDatabase.Make("sbo_test_mo_otradj_empl", "OperationTimeRecordingsAdjustment");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly ui = Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form recordingForm = FormDispatcher.Dispatch("DORBEFEN_87").LoadForm();
            var recording = (IOperationTimeRecordingAdjustment)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
            // The document is filled from the blank form, edited in memory and written back by
            // LoadToForm, so the form's data sources end up holding the line and its employees.
            recording.LoadFromForm(recordingForm);
            recording.Lines.SetCurrentLine(0);
            recording.Lines.U_LineNum = 1;
            recording.Lines.U_RscCode = "SAW";
            // Each tuple is (employee id, start hour, start minute, end hour, end minute):
            // employee 7 works 08:00 to 12:00 (4 h) and employee 9 works 09:30 to 16:00 (6.5 h),
            // both on the same day.
            foreach (var employee in new[] { Tuple.Create(7, 8, 0, 12, 0), Tuple.Create(9, 9, 30, 16, 0) })
            {
                // The pass always fills the last line and Add leaves a new one at the end for the
                // next pass, so two passes leave two filled lines and one empty line.
                recording.EmployeeTimeRecords.SetCurrentLine(recording.EmployeeTimeRecords.Count - 1);
                recording.EmployeeTimeRecords.U_BaseLine = 1;
                recording.EmployeeTimeRecords.U_EmplID = employee.Item1;
                recording.EmployeeTimeRecords.U_DateFrom = new DateTime(2026, 12, 14);
                // Only the time of day counts in the time fields; 1899-12-30 is the OLE Automation
                // zero date, used as the date part.
                recording.EmployeeTimeRecords.U_TimeFrom = new DateTime(1899, 12, 30, employee.Item2, employee.Item3, 0);
                recording.EmployeeTimeRecords.U_DateTo = new DateTime(2026, 12, 14);
                recording.EmployeeTimeRecords.U_TimeTo = new DateTime(1899, 12, 30, employee.Item4, employee.Item5, 0);
                recording.EmployeeTimeRecords.Add();
            }
            recording.LoadToForm(recordingForm);
            ((Gui.Matrix)recordingForm.Items.Item("lines").Specific).SelectRow(1, true, false);

            // The handler method is non-public, so it is reached by reflection; GetMethod matches
            // the name string case-sensitively, and the form is passed in OK mode.
            ui.GetType("CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment.OperationTimeRecordingAdjustmentContextEventHandler")
                .GetMethod("LoadEmployeeTimeRecordingForm", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { recordingForm, Gui.BoFormMode.fm_OK_MODE });
            // The handler leaves the child form's UniqueID in the parent's ChildFrmID user data
            // source, which is the only way the test finds the screen.
            Gui.Form employees = application.Forms.Item(recordingForm.DataSources.UserDataSources.Item("ChildFrmID").ValueEx);
            Assert.Equal("DORBEFEN_OprTRecAdjE", employees.TypeEx);
            // Two employees plus the trailing empty line give a size of 3.
            Assert.Equal(3, employees.DataSources.DBDataSources.Item("@DORBEFEN_ATR2").Size);

            employees.Items.Item("btnRecalc").Click();
            // 4 h + 6 h 30 min = 10:30:00: the sum of the employees' spans, not the 8 hours
            // between the first start and the last end.
            Assert.Equal("10:30:00", employees.DataSources.UserDataSources.Item("TotDur").ValueEx);

            employees.DataSources.UserDataSources.Item("SveResTme").ValueEx = "Y";
            employees.Items.Item("btnSave").Click();
            Gui.DBDataSource line = recordingForm.DataSources.DBDataSources.Item("@DORBEFEN_ATR1");
            Assert.Equal("20261214", line.GetValue("U_StartDate", 0).Trim());
            Assert.Equal("800", line.GetValue("U_StartTime", 0).Trim());
            Assert.Equal("20261214", line.GetValue("U_EndDate", 0).Trim());
            Assert.Equal("1600", line.GetValue("U_EndTime", 0).Trim());
            // Start 800 is employee 7's 08:00 and end 1600 is employee 9's 16:00; the working
            // hours hold the total in seconds, 10.5 × 3600 = 37800.
            Assert.Equal(TimeSpan.FromHours(10.5).TotalSeconds.ToString(), line.GetValue("U_WorkingHours", 0).Trim());
        }
    }
}
