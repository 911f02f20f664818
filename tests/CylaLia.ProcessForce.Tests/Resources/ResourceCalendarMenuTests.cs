// The resource screen (menu DORBEFEN_12, form DORBEFEN_Resource): its calendar view entry opens the
// resource calendar view for the resource on screen, on the week of the company date, coloured from
// the resource's calendar. The screen is opened behind the licence check, as its menu entry would open
// it once the licence is granted.
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Resources
{
    /// <summary>
    /// Builds its own database and tables rather than using FreshDatabase.Make. It creates the
    /// PostgreSQL database when absent, points the company connection at it through
    /// SBO_DI_CONNECTION, and runs the table setup for the resource and calendar namespaces.
    /// </summary>
    public class ResourceCalendarMenuTests
    {
        const string Server = "Host=127.0.0.1;Username=postgres";
        const string DatabaseName = "sbo_test_resources_rsccal";
        /// <summary>
        /// The cell background value the holiday's cell must carry and its neighbour must not.
        /// </summary>
        const int Holiday = 9829119;

        [Fact]
        public void TheCalendarViewEntryOpensTheResourcesWeekOfTheCompanyDate()
        {
            using (var admin = new NpgsqlConnection(Server + ";Database=postgres"))
            {
                admin.Open();
                // Creating the database only when pg_database has no row of that name lets reruns
                // reuse it.
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = '" + DatabaseName + "'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE " + DatabaseName, admin))
                            create.ExecuteNonQuery();
            }
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Server + ";Database=" + DatabaseName);
            var company = new SAPbobsCOM.Company();
            Assert.True(company.Connect() == 0, company.GetLastErrorDescription());
            ConnectionHolder.Initialize(null, company);
            // The typeof reference loads the assembly holding ShiftTable before the setup runs.
            GC.KeepAlive(typeof(CylaLia.ProcessForce.Database.Tables.Shifts.ShiftTable));
            foreach (string tables in new[] { "CylaLia.ProcessForce.Database.Tables.Resources", "CylaLia.ProcessForce.Database.Tables.Calendars" })
                new Setup(string.Empty, new List<ICustomField>(), true, "CylaLia.ProcessForce.Database.dll", tables)
                {
                    GetCurrentDbNumber = () => 0.0,
                    GetRequiredDbNumber = () => 1.0,
                    CreateProgressBar = false,
                }.Update();

            DateTime today = ConnectionHolder.GetCompanyDate().Date;
            // Steps back to Monday. DayOfWeek counts Sunday as 0, so (d + 6) % 7 gives the days
            // since Monday: a Wednesday (3) goes back 2 days and a Sunday (0) goes back 6.
            DateTime monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
            // A new random code each run keeps this calendar apart from calendars left in the
            // reused database by earlier runs.
            string resource = "R" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var calendar = new ResourceCalendar(string.Empty);
            calendar.Code = resource;
            calendar.Name = resource;
            calendar.U_ResourceCode = resource;
            // The holiday falls on the Wednesday of the company date's week, the third day
            // counting Monday as the first.
            calendar.Holidays.U_Date = monday.AddDays(2);
            calendar.Holidays.U_Remarks = "Plant closed";
            Assert.True(calendar.Add() == 0, calendar.ErrorDescription);

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Adds the RscCalView entry under menu 1280 so that ActivateMenuItem below has an
            // entry to raise.
            string menus = "<Application><Menus><action type=\"add\">" +
                "<Menu UniqueID=\"RscCalView\" FatherUID=\"1280\" String=\"Calendar View\"/>" +
                "</action></Menus></Application>";
            application.LoadBatchActions(ref menus);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_12").LoadForm();
            // The view is expected to show the resource in the header data source, so the code is
            // set before the click. Select makes this form the one the menu acts on.
            form.DataSources.DBDataSources.Item("@DORBEFEN_ORSC").SetValue("U_RscCode", 0, resource);
            form.Select();

            application.ActivateMenuItem("RscCalView");

            // The view opened by the menu entry is taken as the active form.
            Gui.Form view = application.Forms.ActiveForm;
            try
            {
                Assert.Equal("DORBEFEN_RscCalView", view.TypeEx);
                Assert.Equal(resource, view.DataSources.UserDataSources.Item("Resource").ValueEx);
                // The view keeps dates as yyyyMMdd strings: the chosen date is the company date
                // and the start date is that week's Monday.
                Assert.Equal(today.ToString("yyyyMMdd"), view.DataSources.UserDataSources.Item("Date").ValueEx);
                Assert.Equal(monday.ToString("yyyyMMdd"), view.DataSources.UserDataSources.Item("StartDate").ValueEx);
                var cells = ((Gui.Matrix)view.Items.Item("Calendar").Specific).CommonSetting;
                // Column 3 is the holiday's day, with Monday as column 1, and must carry the
                // holiday value; column 2 must not.
                Assert.Equal(Holiday, cells.GetCellBackColor(1, 3));
                Assert.NotEqual(Holiday, cells.GetCellBackColor(1, 2));
            }
            finally
            {
                view.Close();
                form.Close();
                // The entry added for this click goes again: the screens add it to each form's own right-click menu.
                application.Menus.RemoveEx("RscCalView");
            }
        }
    }
}
