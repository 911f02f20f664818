using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.Gantt.NEW.GanttChartApp.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources
{
    /// <summary>
    /// A resource's calendar exceptions as sent back to the add-on in the data package (one entry per
    /// date with its intervals), for the resource calendar to be brought in line with them.
    /// </summary>
    [Serializable]
    public class CalendarModel
    {
        public CalendarModel()
        {
            Exceptions = new List<DateTimeWithCalendarTimeIntervals>();
        }

        public CalendarModel(string resourceCode, Callendar callendar)
        {
            Resource = resourceCode;
            Exceptions = callendar.Exceptions
                .GroupBy(p => p.StartDate.Date)
                .Select(g => new DateTimeWithCalendarTimeIntervals
                {
                    dateTime = g.Key,
                    calendarTimeIntervals = g.Select(p => new CalendarTimeInterval { StartDate = p.StartDate, EndDate = p.EndDate, Description = p.Remarks }).ToList()
                }).ToList();
        }

        public string Resource { get; set; }

        public List<DateTimeWithCalendarTimeIntervals> Exceptions { get; set; }
    }
}
