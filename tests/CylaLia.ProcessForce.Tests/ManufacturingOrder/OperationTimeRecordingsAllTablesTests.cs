// The operation time recording and adjustment screens (menus DORBEFEN_86, DORBEFEN_87) on a database
// with every table of 001 installed, as a new company has them: each opens in add mode with its first number.
// Unticking "Use resource calendar" in add mode sets each line's working hours from its start and end.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    public class OperationTimeRecordingsAllTablesTests
    {
        [Fact]
        public void BothScreensOpenOnADatabaseWithEveryTable()
        {
            // This database gets every table from the whole table assembly, not just one object's
            // tables.
            FreshDatabase.Make("sbo_test_manufacturingorder_all", "CylaLia.ProcessForce.Database.Tables");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Collects every status bar message as type and text, so an error that a form shows
            // while opening fails the assertion below.
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            // Each pair holds a menu UID and the header table that its form's number is read from.
            foreach (var menu in new[] { new[] { "DORBEFEN_86", "@DORBEFEN_OOTR" }, new[] { "DORBEFEN_87", "@DORBEFEN_OATR" } })
            {
                Gui.Form form = FormDispatcher.Dispatch(menu[0]).LoadForm();
                Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
                // Nothing has been added yet, so each form's first proposed number is 1.
                Assert.Equal("1", form.DataSources.DBDataSources.Item(menu[1]).GetValue("DocNum", 0).Trim());
                // The list is never cleared, so this checks that no message has appeared since the
                // first form was opened.
                Assert.Equal(new string[0], messages.ToArray());
            }
        }

        [Fact]
        public void TurningTheResourceCalendarOffSetsALinesWorkingHoursFromItsStartAndEnd()
        {
            // Only the time recording tables are needed, because no calendar is read when the box
            // is unticked.
            FreshDatabase.Make("sbo_test_manufacturingorder_dur", "OperationTimeRecordings");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_86").LoadForm();
            var lines = form.DataSources.DBDataSources.Item("@DORBEFEN_OTR1");
            // The line row is inserted directly into the line data source at position 0, without
            // going through the matrix.
            lines.InsertRecord(0);
            lines.SetValue("U_RscCode", 0, "SAW");
            lines.SetValue("U_StartDate", 0, "20261214");
            // Times are given as HHMM numbers, so 800 means 08:00 and 1030 means 10:30.
            lines.SetValue("U_StartTime", 0, "800");
            lines.SetValue("U_EndDate", 0, "20261215");
            lines.SetValue("U_EndTime", 0, "1030");
            // The box is preset to Y, so the click below unticks it.
            form.DataSources.UserDataSources.Item("rscUDS").Value = "Y";

            // Unticked: the plain time from 14.12. 08:00 to 15.12. 10:30, in seconds.
            form.Items.Item("useRscCbx").Click();
            Assert.Equal("N", form.DataSources.UserDataSources.Item("rscUDS").Value);
            // From 08:00 on one day to 10:30 the next is 26.5 hours, and 26.5 × 3600 = 95400. The
            // invariant culture keeps the decimal separator independent of the machine.
            Assert.Equal(95400.0, double.Parse(lines.GetValue("U_WorkingHours", 0), System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
