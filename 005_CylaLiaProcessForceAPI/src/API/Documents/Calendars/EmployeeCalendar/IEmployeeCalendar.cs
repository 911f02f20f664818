using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars;

namespace CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar
{
    /// <summary>Employee calendar (UDO DORBEFEN_EmpCalendar, header DORBEFEN_OECL).</summary>
    public interface IEmployeeCalendar : ICalendar<IEmployeeCalendarWorkingHours, IEmployeeCalendarWorkingHoursExceptions, IEmployeeCalendarHolidays>, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        int U_EmployeeId { get; set; }

        /// <summary>Reads the calendar of the employee; false when the employee has none.</summary>
        bool GetByEmployeeId(int employeeId);
    }

    /// <summary>WorkingHours lines (table DORBEFEN_ECL1); as a collection, the current line.</summary>
    public interface IEmployeeCalendarWorkingHours : ICalendarWorkingHours, IEnumerable<IEmployeeCalendarWorkingHours>
    {
    }

    /// <summary>WorkingHoursExceptions lines (table DORBEFEN_ECL2); as a collection, the current line.</summary>
    public interface IEmployeeCalendarWorkingHoursExceptions : ICalendarWorkingHoursExceptions, IEnumerable<IEmployeeCalendarWorkingHoursExceptions>
    {
    }

    /// <summary>Holidays lines (table DORBEFEN_ECL3); as a collection, the current line.</summary>
    public interface IEmployeeCalendarHolidays : ICalendarHolidays, IEnumerable<IEmployeeCalendarHolidays>
    {
    }
}
