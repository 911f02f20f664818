using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Gantt.NEW.GanttChartApp.Data
{
    /// <summary>The exception intervals of one calendar date.</summary>
    [Serializable]
    public class DateTimeWithCalendarTimeIntervals
    {
        public DateTime dateTime { get; set; }

        public List<CalendarTimeInterval> calendarTimeIntervals { get; set; }
    }

    /// <summary>One exception interval of a date.</summary>
    [Serializable]
    public class CalendarTimeInterval
    {
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public string Description { get; set; }
    }
}
