/*
 * Tests the working days replicator, reached by reflection in the UI assembly. A calendar template
 * with Monday 8:00-16:00 and Wednesday 6:30-14:00 is replicated up to thirteen days after the
 * company date. The filled exception rows must fall on exactly the Mondays and Wednesdays of those
 * fourteen days, in date order, with the matching times. The constructor makes sure the database
 * exists and hands the connected company to ConnectionHolder, and Dispose disconnects it.
 */
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
using Npgsql;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Calendars
{
    /// <summary>
    /// The working days replicator (the calendar screens' "replicate till" action): the weekly working
    /// hours of a calendar template become dated working hours exceptions, one per working range of
    /// each day from the company date up to the date given.
    /// </summary>
    public class WorkingDaysExceptionsReplicatorTests : IDisposable
    {
        /// <summary>
        /// Used as SBO_DI_CONNECTION for the DI company; the existence check names the same
        /// database.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_gantt";
        readonly Company company;

        /// <summary>
        /// xUnit builds a new instance for each test, so this setup and Dispose run around every
        /// test.
        /// </summary>
        public WorkingDaysExceptionsReplicatorTests()
        {
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_gantt'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_gantt", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void EachWorkingRangeOfTheWeekBecomesADatedException()
        {
            // The template is never added to the database; it lives in memory only.
            var template = new CalendarTemplate(string.Empty);
            template.WorkingHours.U_Day = "MON";
            template.WorkingHours.U_FromTime = new DateTime(1899, 12, 30, 8, 0, 0);
            template.WorkingHours.U_ToTime = new DateTime(1899, 12, 30, 16, 0, 0);
            // Monday's row is added before the same fields are filled with Wednesday's values; the
            // test expects both days to be replicated.
            template.WorkingHours.Add();
            template.WorkingHours.U_Day = "WED";
            template.WorkingHours.U_FromTime = new DateTime(1899, 12, 30, 6, 30, 0);
            template.WorkingHours.U_ToTime = new DateTime(1899, 12, 30, 14, 0, 0);

            DateTime today = ConnectionHolder.GetCompanyDate("");
            // AddDays(13) makes fourteen days counting today, matching Enumerable.Range(0, 14)
            // below.
            DateTime till = today.AddDays(13);
            // throwOnError is true, so a missing UI assembly or type fails here rather than as a
            // null later.
            Type replicatorType = Type.GetType("CylaLia.ProcessForce.UI.Events.Helpers.WorkingDaysExceptionsReplicator, CylaLia.ProcessForce.UI", true);
            object replicator = Activator.CreateInstance(replicatorType, new object[] { template, till });
            // Replicate is picked by its ICalendarTemplate parameter and given the same template
            // the constructor received.
            replicatorType.GetMethod("Replicate", new[] { typeof(ICalendarTemplate) }).Invoke(replicator, new object[] { template });

            // Only filled rows count, so an empty row left at the end is not compared.
            var exceptions = template.WorkingHoursExceptions.Where(p => p.IsRowFilled()).ToList();
            var expected = Enumerable.Range(0, 14).Select(d => today.AddDays(d))
                .Where(d => d.DayOfWeek == DayOfWeek.Monday || d.DayOfWeek == DayOfWeek.Wednesday).ToList();
            // List equality is ordered, so the exceptions must also come out in ascending date
            // order.
            Assert.Equal(expected, exceptions.Select(p => p.U_Date).ToList());
            foreach (var line in exceptions)
            {
                bool monday = line.U_Date.DayOfWeek == DayOfWeek.Monday;
                // Only the time of day is compared, since each exception carries its own date.
                Assert.Equal(monday ? new TimeSpan(8, 0, 0) : new TimeSpan(6, 30, 0), line.U_FromTime.TimeOfDay);
                Assert.Equal(monday ? new TimeSpan(16, 0, 0) : new TimeSpan(14, 0, 0), line.U_ToTime.TimeOfDay);
            }
        }
    }
}
