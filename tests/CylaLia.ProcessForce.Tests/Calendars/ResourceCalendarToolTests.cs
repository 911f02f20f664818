/*
 * Tests the resource calendar tool end to end on a database of its own. It makes sure that
 * database exists, connects the DI company to it through SBO_DI_CONNECTION, builds the calendar
 * tables, adds a calendar template, and resets resource calendar RC7 for resource PRESS7. It then
 * ticks PRESS7 on the tool's form and presses Update. The result is read back with Npgsql from the
 * RCL1 and RCL3 tables and from the form's Resources data table. Scalar and the test build their
 * connection strings from the same Server and DatabaseName constants, so the DI company and the
 * checks reach one database.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Calendars
{
    /// <summary>
    /// The resource calendar tool (menu DORBEFEN_RSCLT, form DORBEFEN_RscCalTool), opened behind the
    /// licence check on a database of its own that holds 001's calendar tables: Update copies the
    /// chosen calendar template's working hours and holidays into the ticked resource's calendar.
    /// </summary>
    public class ResourceCalendarToolTests
    {
        const string Server = "Host=127.0.0.1;Username=postgres";
        const string DatabaseName = "sbo_test_calendars_caltool";

        /// <summary>
        /// Opens a new connection per query and returns the first column of the first row, or null
        /// when the query returns no row.
        /// </summary>
        static object Scalar(string sql)
        {
            using (var connection = new NpgsqlConnection(Server + ";Database=" + DatabaseName))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    return command.ExecuteScalar();
            }
        }

        [Fact]
        public void UpdateCopiesTheTemplateIntoTheTickedResourcesCalendar()
        {
            // CREATE DATABASE runs only when pg_database has no row of that name, so later runs
            // reuse the database.
            using (var admin = new NpgsqlConnection(Server + ";Database=postgres"))
            {
                admin.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = '" + DatabaseName + "'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE " + DatabaseName, admin))
                            create.ExecuteNonQuery();
            }
            // Must be set before company.Connect(); the assertion then shows the DI error text if
            // Connect returns anything but 0.
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Server + ";Database=" + DatabaseName);
            var company = new SAPbobsCOM.Company();
            Assert.True(company.Connect() == 0, company.GetLastErrorDescription());
            ConnectionHolder.Initialize(null, company);
            // Referencing ShiftTable makes the runtime load the database assembly, whose file name
            // Setup is given next.
            GC.KeepAlive(typeof(CylaLia.ProcessForce.Database.Tables.Shifts.ShiftTable));
            // Current version 0 below required 1 gives Update a version step to run for the
            // Calendars table namespace; no progress bar is asked for, since no UI is connected
            // yet.
            new Setup(string.Empty, new List<ICustomField>(), true, "CylaLia.ProcessForce.Database.dll", "CylaLia.ProcessForce.Database.Tables.Calendars")
            {
                GetCurrentDbNumber = () => 0.0,
                GetRequiredDbNumber = () => 1.0,
                CreateProgressBar = false,
            }.Update();

            // T plus the first 8 hex digits of a new GUID gives each run its own template code, so
            // repeated runs on the same database do not collide.
            string code = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var template = new CalendarTemplate(string.Empty);
            template.Code = code;
            template.Name = code;
            template.U_TemplateCode = code;
            template.U_TemplateName = "Early shift";
            template.WorkingHours.U_Day = "MON";
            // Only the time part of these values matters; 6:30 to 14:00 is read back as 630-1400
            // below.
            template.WorkingHours.U_FromTime = new DateTime(1899, 12, 30, 6, 30, 0);
            template.WorkingHours.U_ToTime = new DateTime(1899, 12, 30, 14, 0, 0);
            template.Holidays.U_Date = new DateTime(2026, 12, 24);
            template.Holidays.U_Remarks = "Christmas Eve";
            Assert.True(template.Add() == 0, template.ErrorDescription);
            using (var db = new NpgsqlConnection(Server + ";Database=" + DatabaseName))
            {
                db.Open();
                // RC7 is removed from the header and both line tables and recreated with no lines,
                // so the assertions see only what Update wrote.
                using (var reset = new NpgsqlCommand(@"DELETE FROM ""@DORBEFEN_RCL1"" WHERE ""Code"" = 'RC7'; DELETE FROM ""@DORBEFEN_RCL3"" WHERE ""Code"" = 'RC7';
                    DELETE FROM ""@DORBEFEN_ORCL"" WHERE ""Code"" = 'RC7'; INSERT INTO ""@DORBEFEN_ORCL"" (""Code"", ""Name"", ""U_ResourceCode"") VALUES ('RC7', 'RC7', 'PRESS7')", db))
                    reset.ExecuteNonQuery();
            }

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_RSCLT").LoadForm();
            // TmpDbCode is set to the template code, so the tool's data source names the template
            // added above.
            form.DataSources.UserDataSources.Item("TmpDbCode").ValueEx = code;
            Gui.DataTable resources = form.DataSources.DataTables.Item("Resources");
            resources.SetValue("IsChecked", 0, "Y");
            resources.SetValue("RscCode", 0, "PRESS7");
            ((Gui.Matrix)form.Items.Item("Resources").Specific).LoadFromDataSourceEx();
            form.Items.Item("UpdateBtn").Click();

            // The times come back as numbers, so 6:30 and 14:00 read as 630 and 1400.
            Assert.Equal("MON 630-1400", Convert.ToString(Scalar(@"SELECT concat(""U_Day"", ' ', ""U_FromTime"", '-', ""U_ToTime"") FROM ""@DORBEFEN_RCL1"" WHERE ""Code"" = 'RC7'"), CultureInfo.InvariantCulture));
            Assert.Equal("2026-12-24 Christmas Eve", Convert.ToString(Scalar(@"SELECT concat(to_char(""U_Date"", 'YYYY-MM-DD'), ' ', ""U_Remarks"") FROM ""@DORBEFEN_RCL3"" WHERE ""Code"" = 'RC7'"), CultureInfo.InvariantCulture));
            // Update leaves the processed resource unticked.
            Assert.Equal("N", resources.GetValue("IsChecked", 0));
        }
    }
}
