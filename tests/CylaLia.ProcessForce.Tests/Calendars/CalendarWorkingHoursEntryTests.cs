// The calendar template, employee calendar and resource calendar screens: a working hours line added from the
// matrix's right-click entry and typed into its day, from and to columns is saved with the calendar and comes back
// when the calendar is found, and a found calendar template keeps showing its working hours after an update.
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
    public class CalendarWorkingHoursEntryTests
    {
        /// <summary>
        /// The rows cover the template, employee and resource screens. The template's code is typed
        /// with set, while the owners are picked with choose from a seeded employee 1 or resource
        /// R1. lines names the hours table bound to WrkHrsMtx.
        /// </summary>
        [Theory]
        [InlineData("DORBEFEN_CLTMP", "set", "CodeTbx", null, "@DORBEFEN_CTL1")]
        [InlineData("DORBEFEN_EMCAL", "choose", "EmpIdTbx", "\"OHEM\" (\"empID\", \"firstName\") VALUES (1, 'Ann')", "@DORBEFEN_ECL1")]
        [InlineData("DORBEFEN_RSCAL", "choose", "CodeTbx", "\"@DORBEFEN_ORSC\" (\"Code\", \"U_RscCode\") VALUES ('1', 'R1')", "@DORBEFEN_RCL1")]
        public void AnEnteredWorkingHoursLineIsSavedAndFound(string menu, string verb, string owner, string row, string lines)
        {
            // menu.Substring(9) drops the DORBEFEN_ prefix, so DORBEFEN_CLTMP gives the database
            // sbo_test_cal_hours_cltmp.
            Company company = FreshDatabase.Make("sbo_test_cal_hours_" + menu.Substring(9).ToLower(), "Calendars", "Resources");
            try
            {
                var rows = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // The template row has no owner to seed, so row is null there.
                if (row != null) rows.DoQuery("INSERT INTO " + row);
                var user = new ClientUser();
                Gui.Application application = user.Application;
                void Act(params string[] args) => user.Do(args);

                Gui.Form form = FormDispatcher.Dispatch(menu).LoadForm();
                Act("menu", "1282");
                // In add mode the owner box gets value 1: the template code 1, or row 1 of the
                // employee or resource list.
                Act(verb, form.UniqueID, owner, "1");
                Act("rclick", form.UniqueID, "WrkHrsMtx");
                // The entry's ID joins the form type, the matrix UID and add with bars; it is
                // activated after the right-click on WrkHrsMtx.
                Act("menu", form.TypeEx + "|WrkHrsMtx|add", form.UniqueID);
                Act("cell", form.UniqueID, "WrkHrsMtx", "DayCol", "1", "MON");
                Act("cell", form.UniqueID, "WrkHrsMtx", "FrmTimCol", "1", "800");
                Act("cell", form.UniqueID, "WrkHrsMtx", "ToTimCol", "1", "1600");
                Act("press", form.UniqueID, "1");
                Act("menu", "1281");
                // The search goes by the owner box: the resource screen finds by the code R1 it
                // displays, the employee screen by id 1 and the template by its code 1.
                Act("set", form.UniqueID, owner, owner == "CodeTbx" && verb == "choose" ? "R1" : "1");
                Act("press", form.UniqueID, "1");

                Gui.DBDataSource hours = form.DataSources.DBDataSources.Item(lines);
                // Only row 0 of the hours source is read, so the found calendar must load the
                // saved line first.
                Assert.Equal("MON 800 1600", hours.GetValue("U_Day", 0).Trim() + " " + hours.GetValue("U_FromTime", 0).Trim() + " " + hours.GetValue("U_ToTime", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void AnUpdatedTemplateKeepsShowingItsWorkingHours()
        {
            // Here the line comes from menu 1292 after the right-click and no day is typed. The
            // name is changed only after the template has been saved and found again.
            Company company = FreshDatabase.Make("sbo_test_calendar_template_update", "Calendars.CalendarTemplate");
            try
            {
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_CLTMP");
                user.Do("menu", "1282");
                user.Do("set", form, "CodeTbx", "T1");
                user.Do("rclick", form, "WrkHrsMtx");
                user.Do("menu", "1292");
                user.Do("cell", form, "WrkHrsMtx", "FrmTimCol", "1", "0800");
                user.Do("cell", form, "WrkHrsMtx", "ToTimCol", "1", "1600");
                user.Do("press", form, "1");
                user.Do("menu", "1281");
                user.Do("set", form, "CodeTbx", "T1");
                user.Do("press", form, "1");
                user.Do("set", form, "NameTbx", "Day shift");
                user.Do("press", form, "1");

                // ClientUser.Rows gives the header row's two fields joined by a space, so T1 Day
                // shift shows that the update kept the code and wrote the name.
                Assert.Equal("T1 Day shift", ClientUser.Rows(company, @"SELECT ""U_TemplateCode"", ""U_TemplateName"" FROM ""@DORBEFEN_OCTL"""));
                Gui.Matrix hours = (Gui.Matrix)user.Form("DORBEFEN_CalTemplate").Items.Item("WrkHrsMtx").Specific;
                // The matrix still shows one working hours line after the update.
                Assert.Equal(1, hours.RowCount);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
