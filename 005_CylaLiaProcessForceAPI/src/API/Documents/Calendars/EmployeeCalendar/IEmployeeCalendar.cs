using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars;

namespace CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar
{
    /// <summary>Employee calendar (UDO DORBEFEN_EmpCalendar, header DORBEFEN_OECL).</summary>
    public interface IEmployeeCalendar : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        int U_EmployeeId { get; set; }
        IEmployeeCalendarWorkingHours WorkingHours { get; }
        IEmployeeCalendarWorkingHoursExceptions WorkingHoursExceptions { get; }
        IEmployeeCalendarHolidays Holidays { get; }

        /// <summary>Reads the calendar of the employee; false when the employee has none.</summary>
        bool GetByEmployeeId(int employeeId);
    }

    /// <summary>WorkingHours lines (table DORBEFEN_ECL1); as a collection, the current line.</summary>
    public interface IEmployeeCalendarWorkingHours : IUDOChildBean, IEnumerable<IEmployeeCalendarWorkingHours>
    {
        string U_Day { get; set; }
        DateTime U_FromTime { get; set; }
        DateTime U_ToTime { get; set; }
    }

    /// <summary>WorkingHoursExceptions lines (table DORBEFEN_ECL2); as a collection, the current line.</summary>
    public interface IEmployeeCalendarWorkingHoursExceptions : IUDOChildBean, IEnumerable<IEmployeeCalendarWorkingHoursExceptions>
    {
        DateTime U_Date { get; set; }
        DateTime U_FromTime { get; set; }
        DateTime U_ToTime { get; set; }
        string U_Remarks { get; set; }
    }

    /// <summary>Holidays lines (table DORBEFEN_ECL3); as a collection, the current line.</summary>
    public interface IEmployeeCalendarHolidays : IUDOChildBean, IEnumerable<IEmployeeCalendarHolidays>
    {
        DateTime U_Date { get; set; }
        string U_Remarks { get; set; }
    }
}
