// The calendar template, employee calendar and resource calendar screens: "copy holidays" on their "you can
// also" button lists the company's holiday codes in the data selector, and the days of the code picked there
// become the screen's dated holiday lines (a holiday over three days gives three lines).
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Calendars
{
    public class HolidaysPickTests
    {
        /// <summary>
        /// Each row is a screen, the table groups to create, the holiday lines table bound to that
        /// screen and a database of its own.
        /// </summary>
        [Theory]
        [InlineData("DORBEFEN_CalTemplate", "Calendars.CalendarTemplate", "@DORBEFEN_CTL3", "sbo_test_calendars_caltmp")]
        [InlineData("DORBEFEN_EmpCalendar", "Calendars.EmployeeCalendar", "@DORBEFEN_ECL3", "sbo_test_calendars_empcal")]
        [InlineData("DORBEFEN_RscCalendar", "Calendars.ResourceCalendar", "@DORBEFEN_RCL3", "sbo_test_calendars_rsccal")]
        public void TheDaysOfTheHolidayCodePickedBecomeTheScreensHolidayLines(string screen, string tables, string holidayLines, string database)
        {
            Company company = FreshDatabase.Make(database, tables);
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"OHLD\" (\"HldCode\") VALUES ('NEWYEAR'), ('XMAS')");
                // XMAS spans three days and NEWYEAR one.
                rs.DoQuery("INSERT INTO \"HLD1\" (\"HldCode\", \"StrDate\", \"EndDate\", \"Rmrks\") VALUES ('NEWYEAR', '2027-01-01', '2027-01-01', 'New year'), ('XMAS', '2027-12-24', '2027-12-26', 'Christmas')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                // The non-public static Run of SAPbouiCOM.Commands is fetched once by reflection
                // and invoked for each verb below.
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch(screen).LoadForm();
                // Setting CH on YouCanBtn chooses the copy holidays entry, which opens the data
                // selector as the active form.
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "YouCanBtn", "CH" } });
                Gui.Form selector = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                // Row 1 of the selector's table holds XMAS, the row the grid press below picks.
                Assert.Equal("XMAS", selector.DataSources.DataTables.Item("dataTable").GetValue("HldCode", 1));
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "1" } });
                // Pressing grid row 1 selects XMAS, and selectBtn hands it back to the screen.
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });

                Gui.DBDataSource holidays = form.DataSources.DBDataSources.Item(holidayLines);
                var lines = new List<string>();
                // Rows with an empty date are skipped, so only filled lines are compared.
                for (int i = 0; i < holidays.Size; i++)
                    if (holidays.GetValue("U_Date", i).Trim().Length > 0) lines.Add(holidays.GetValue("U_Date", i).Trim() + " " + holidays.GetValue("U_Remarks", i).Trim());
                // Each of XMAS's three days becomes one line, with the date as yyyyMMdd and the
                // holiday's remark.
                Assert.Equal(new[] { "20271224 Christmas", "20271225 Christmas", "20271226 Christmas" }, lines);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
