/*
 * Four tests drive the capacity calendar screen from menu DORBEFEN_22, each on a fresh database,
 * and check what reaches its tables: the header in @DORBEFEN_OCAL, resources in @DORBEFEN_CAL1 and
 * periods in @DORBEFEN_CAL2. The first test wires the UI connection and handlers itself, sets
 * values on the form directly and through the reflected Commands.Run, and reads back over Npgsql.
 * The others go through ClientUser, whose Do verbs open menus, press, set, choose and type cells,
 * and read back with ClientUser.Rows. The last one reads the connected periods the screen computes
 * into its conDt data table rather than a database table.
 */
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Calendars
{
    /// <summary>
    /// The capacity calendar screen (menu DORBEFEN_22) on a database of its own with 001's capacity
    /// calendar object: the screen opens in add mode, and a calendar added on its first Add goes through the screen's data handler, which
    /// gives it the table's next free code, and is saved with the calendar code and remarks typed; a calendar found
    /// takes periods from its Define Periods tab, run after run, found again between them; what find mode locked is open again in add mode.
    /// </summary>
    public class CapacityCalendarScreenTests
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_capacity_calendar_screen";

        [Fact]
        public void ACalendarAddedOnTheScreenIsSavedUnderANewCode()
        {
            FreshDatabase.Make("sbo_test_capacity_calendar_screen", "CapacityCalendar");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_22").LoadForm();
            // A freshly loaded screen is already in add mode, so no mode menu is needed before
            // typing.
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            ((Gui.EditText)form.Items.Item("cclRmkBox").Specific).Value = "Plant calendar";
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "cclCodBox", "PLANT" } });
            form.Items.Item("1").Click();

            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // The database is new, so the handler's next free code is 1. ExecuteScalar returns
                // the first column of the first row, here the one concat of code, calendar code
                // and remarks.
                using (var read = new NpgsqlCommand(@"SELECT concat(""Code"", ' ', ""U_CalCode"", ' ', ""U_CalRemarks"") FROM ""@DORBEFEN_OCAL""", db))
                    Assert.Equal("1 PLANT Plant calendar", read.ExecuteScalar());
            }
        }

        [Fact]
        public void AFoundCalendarKeepsItsPeriodsWhenPeriodsAreDefinedAgain()
        {
            // CAL1 is first saved in add mode, then found again with 1281, so the periods below
            // are defined on a found calendar.
            SAPbobsCOM.Company company = FreshDatabase.Make("sbo_test_capacity_calendar_periods", "CapacityCalendar");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_22");
            user.Do("menu", "1282");
            user.Do("set", form, "cclCodBox", "CAL1");
            user.Do("press", form, "1");
            user.Do("menu", "1281");
            user.Do("set", form, "cclCodBox", "CAL1");
            user.Do("press", form, "1");

            // Monday and Tuesday of the week of 5 January 2026, 8:00 to 16:30 at 80 %.
            user.Do("press", form, "cclDPrTab");
            // The ticked days and the one-week range select Monday and Tuesday. Hours and minutes
            // go in separate boxes (8:00 and 16:30), which the saved rows show as 800 and 1630.
            foreach (string[] value in new[] { new[] { "dprMonCbx", "Y" }, new[] { "dprTueCbx", "Y" }, new[] { "prdStDBox", "20260105" }, new[] { "prdEnDBox", "20260111" },
                new[] { "prdStHBox", "8" }, new[] { "prdStMBox", "0" }, new[] { "prdEnHBox", "16" }, new[] { "prdEnMBox", "30" }, new[] { "prdAvlBox", "80" } })
                user.Do("set", form, value[0], value[1]);
            // prdCrtBtn builds the periods, and pressing item 1 saves them.
            user.Do("press", form, "prdCrtBtn");
            user.Do("press", form, "1");
            // Found again and run for the Wednesday: the periods saved before stay, each with its own number.
            user.Do("menu", "1281");
            user.Do("set", form, "cclCodBox", "CAL1");
            user.Do("press", form, "1");
            // The range and the times stay in their boxes, so only the day ticks change: Wednesday
            // alone gives the third line.
            user.Do("set", form, "dprMonCbx", "N");
            user.Do("set", form, "dprTueCbx", "N");
            user.Do("set", form, "dprWedCbx", "Y");
            user.Do("press", form, "prdCrtBtn");
            user.Do("press", form, "1");

            // Lines are in LineId order: numbers 1 and 2 from the first run stay, and the
            // Wednesday line gets 3.
            Assert.Equal("1 20260105 800 1630 | 2 20260106 800 1630 | 3 20260107 800 1630", ClientUser.Rows(company,
                @"SELECT ""U_CalPrdCode"", TO_CHAR(""U_StartDate"", 'YYYYMMDD'), ""U_StartTime"", ""U_EndTime"" FROM ""@DORBEFEN_CAL2"" ORDER BY ""LineId"""));
            company.Disconnect();
        }

        [Fact]
        public void AfterFindModeACalendarIsAddedWithAResourceAndAPeriod()
        {
            SAPbobsCOM.Company company = FreshDatabase.Make("sbo_test_capacity_calendar_find_add", "CapacityCalendar", "Resources");
            // Resource OVEN is seeded under code 4, the value then picked into row 1 of the
            // resource matrix.
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_ORSC\" (\"Code\", \"Name\", \"U_RscCode\") VALUES ('4', '4', 'OVEN')");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_22");
            user.Do("menu", "1281");
            user.Do("menu", "1282");
            user.Do("set", form, "cclCodBox", "NIGHT");
            user.Do("set", form, "cclRmkBox", "Night shift");
            user.Do("rclick", form, "cclRscMtx");
            user.Do("menu", "1292");
            user.Do("choose", form, "cclRscMtx", "rscCodCol", "1", "4");
            user.Do("rclick", form, "cclPrdMtx");
            user.Do("menu", "1292");
            // A night period runs from 2200 to 0600 on the next day at 100. The typed 0600 reads
            // back as 600 because the saved time is a number.
            foreach (string[] cell in new[] { new[] { "StartDateCol", "20260105" }, new[] { "StartTimeCol", "2200" }, new[] { "EndDateCol", "20260106" },
                new[] { "EndTimeCol", "0600" }, new[] { "Availability", "100" } })
                user.Do("cell", form, "cclPrdMtx", cell[0], "1", cell[1]);
            user.Do("press", form, "1");

            Assert.Equal("NIGHT Night shift OVEN", ClientUser.Rows(company, @"SELECT C.""U_CalCode"", C.""U_CalRemarks"", R.""U_RscCode"" FROM ""@DORBEFEN_OCAL"" C JOIN ""@DORBEFEN_CAL1"" R ON R.""Code"" = C.""Code"""));
            Assert.Equal("20260105 2200 20260106 600", ClientUser.Rows(company,
                @"SELECT TO_CHAR(""U_StartDate"", 'YYYYMMDD'), ""U_StartTime"", TO_CHAR(""U_EndDate"", 'YYYYMMDD'), ""U_EndTime"" FROM ""@DORBEFEN_CAL2"""));
            company.Disconnect();
        }

        [Fact]
        public void TwoPeriodsStartingTogetherGiveContinuousPeriods()
        {
            SAPbobsCOM.Company company = FreshDatabase.Make("sbo_test_capacity_calendar_overlap", "CapacityCalendar");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_22");
            user.Do("set", form, "cclCodBox", "CAL1");
            // Both periods start at 0800 on the same day; the first ends at 1600 at 80, the second
            // at 1200 at 50. period[0] is the matrix row each period is typed into.
            foreach (string[] period in new[] { new[] { "1", "1600", "80" }, new[] { "2", "1200", "50" } })
            {
                user.Do("rclick", form, "cclPrdMtx");
                user.Do("menu", "1292");
                foreach (string[] cell in new[] { new[] { "StartDateCol", "20260105" }, new[] { "StartTimeCol", "0800" }, new[] { "EndDateCol", "20260105" },
                    new[] { "EndTimeCol", period[1] }, new[] { "Availability", period[2] } })
                    user.Do("cell", form, "cclPrdMtx", cell[0], period[0], cell[1]);
            }
            user.Do("press", form, "1");
            user.Do("menu", "1281");
            user.Do("set", form, "cclCodBox", "CAL1");
            user.Do("press", form, "1");
            // After CAL1 is saved and found again, cclConTab shows the periods made continuous in
            // the conDt data table.
            user.Do("press", form, "cclConTab");

            Gui.DataTable periods = user.Form("DORBEFEN_CapCalendar").DataSources.DataTables.Item("conDt");
            Assert.Equal(2, periods.Rows.Count);
            // The overlapping periods give two rows. The row at index 1 runs from 12:00, where the
            // shorter period ends, to 16:00 with the longer period's 80.
            Assert.Equal("2026-01-05 12:00 2026-01-05 16:00 80", string.Join(" ", periods.GetValue("conSdtCol", 1), periods.GetValue("conEdtCol", 1), periods.GetValue("conAvlCol", 1)));
            company.Disconnect();
        }
    }
}
