using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Calendars
{
    /// <summary>An employee or resource calendar: its working hours, their exceptions and its holidays.</summary>
    public interface ICalendar<out TWorkingHours, out TWorkingHoursExceptions, out THolidays> : IUDOBean
        where TWorkingHours : ICalendarWorkingHours
        where TWorkingHoursExceptions : ICalendarWorkingHoursExceptions
        where THolidays : ICalendarHolidays
    {
        TWorkingHours WorkingHours { get; }
        TWorkingHoursExceptions WorkingHoursExceptions { get; }
        THolidays Holidays { get; }
    }

    /// <summary>A calendar's working hours lines; as a collection, the current line.</summary>
    public interface ICalendarWorkingHours : IUDOChildBean
    {
        string U_Day { get; set; }
        DateTime U_FromTime { get; set; }
        DateTime U_ToTime { get; set; }
    }

    /// <summary>A calendar's working hours exceptions lines; as a collection, the current line.</summary>
    public interface ICalendarWorkingHoursExceptions : IUDOChildBean
    {
        DateTime U_Date { get; set; }
        DateTime U_FromTime { get; set; }
        DateTime U_ToTime { get; set; }
        string U_Remarks { get; set; }
    }

    /// <summary>A calendar's holidays lines; as a collection, the current line.</summary>
    public interface ICalendarHolidays : IUDOChildBean
    {
        DateTime U_Date { get; set; }
        string U_Remarks { get; set; }
    }
}
