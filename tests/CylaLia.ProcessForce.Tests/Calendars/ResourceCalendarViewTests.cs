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

namespace CylaLia.ProcessForce.Tests.Calendars
{
    /// <summary>
    /// The resource calendar view (menu DORBEFEN_RCVW, form DORBEFEN_RscCalView), opened behind the
    /// licence check on a database of its own that holds 001's calendar tables: Go colours the week of
    /// the chosen date from the resource's calendar (a holiday the whole day, the weekday's working
    /// hours over the standard hours).
    /// </summary>
    public class ResourceCalendarViewTests
    {
        const string Server = "Host=127.0.0.1;Username=postgres";
        const string DatabaseName = "sbo_test_calendars_cal";
        const int Holiday = 9829119, WorkingDay = 14803440, StandardDay = 13434879;

        [Fact]
        public void GoColoursTheWeekFromTheResourcesCalendar()
        {
            using (var admin = new NpgsqlConnection(Server + ";Database=postgres"))
            {
                admin.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = '" + DatabaseName + "'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE " + DatabaseName, admin))
                            create.ExecuteNonQuery();
            }
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Server + ";Database=" + DatabaseName);
            var company = new SAPbobsCOM.Company();
            Assert.True(company.Connect() == 0, company.GetLastErrorDescription());
            ConnectionHolder.Initialize(null, company);
            GC.KeepAlive(typeof(CylaLia.ProcessForce.Database.Tables.Shifts.ShiftTable));
            new Setup(string.Empty, new List<ICustomField>(), true, "CylaLia.ProcessForce.Database.dll", "CylaLia.ProcessForce.Database.Tables.Calendars")
            {
                GetCurrentDbNumber = () => 0.0,
                GetRequiredDbNumber = () => 1.0,
                CreateProgressBar = false,
            }.Update();

            string resource = "R" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var calendar = new ResourceCalendar(string.Empty);
            calendar.Code = resource;
            calendar.Name = resource;
            calendar.U_ResourceCode = resource;
            calendar.WorkingHours.U_Day = "MON";
            calendar.WorkingHours.U_FromTime = new DateTime(1899, 12, 30, 8, 0, 0);
            calendar.WorkingHours.U_ToTime = new DateTime(1899, 12, 30, 12, 0, 0);
            calendar.Holidays.U_Date = new DateTime(2026, 12, 16);
            calendar.Holidays.U_Remarks = "Plant closed";
            Assert.True(calendar.Add() == 0, calendar.ErrorDescription);

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_RCVW").LoadForm();
            try
            {
                form.DataSources.UserDataSources.Item("Resource").ValueEx = resource;
                form.DataSources.UserDataSources.Item("Date").ValueEx = "20261216";
                form.Items.Item("GoBtn").Click();

                var cells = ((Gui.Matrix)form.Items.Item("Calendar").Specific).CommonSetting;
                // Wednesday 16 December is a holiday: every half hour of it.
                Assert.Equal(Holiday, cells.GetCellBackColor(1, 3));
                Assert.Equal(Holiday, cells.GetCellBackColor(48, 3));
                // Monday's working hours 8:00-12:00 are rows 17-24 (08:00-12:00), the standard day goes on after them.
                Assert.Equal(WorkingDay, cells.GetCellBackColor(17, 1));
                Assert.Equal(WorkingDay, cells.GetCellBackColor(24, 1));
                Assert.Equal(StandardDay, cells.GetCellBackColor(25, 1));
                // Tuesday has no working hours of its own: the standard day (8:00-17:00 when none is configured).
                Assert.Equal(StandardDay, cells.GetCellBackColor(17, 2));
                Assert.NotEqual(StandardDay, cells.GetCellBackColor(16, 2));
            }
            finally
            {
                form.Close();
            }
        }
    }
}
