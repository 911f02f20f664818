/*
 * Builds the date configuration for one employee by loading that employee's calendar and passing
 * its three line collections to Read.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar
{
    /// <summary>An employee's calendar as the calendar view reads it (see CalendarDateConfiguration).</summary>
    public class EmployeeCalendarDateConfiguration : CalendarDateConfiguration
    {
        public EmployeeCalendarDateConfiguration(string token, int employeeId)
        {
            var calendar = UdoFactoryClass.CreateDocument(token, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
            // When the employee has no calendar, or the calendar fails to load, Read is not
            // called.
            if (calendar.GetByEmployeeId(employeeId))
            {
                Read(calendar.WorkingHours, calendar.WorkingHoursExceptions, calendar.Holidays);
            }
        }
    }
}
