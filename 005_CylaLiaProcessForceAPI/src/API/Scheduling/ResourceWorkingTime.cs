using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;

namespace CylaLia.ProcessForce.API.Scheduling
{
    /// <summary>
    /// A resource's working time from its calendar, read as the load report reads it
    /// (LoadReportModel.ResourceCalendarLinq): a holiday has none, a dated exception replaces the
    /// weekday's hours, a To time of midnight ends the day, and a calendar with no weekday hours
    /// (or no calendar) works all day every day.
    /// </summary>
    internal class ResourceWorkingTime
    {
        private static readonly TimeSpan EndOfDay = TimeSpan.FromHours(24);
        private readonly ResourceCalendarDateConfiguration calendar;

        internal ResourceWorkingTime(string token, string resourceCode)
        {
            calendar = new ResourceCalendarDateConfiguration(token, resourceCode);
        }

        internal bool IsHoliday(DateTime day)
        {
            return calendar.Holidays.Contains(day.Date);
        }

        /// <summary>The day's working ranges, as times from its midnight, in order.</summary>
        internal List<TimeRange> Ranges(DateTime day)
        {
            List<TimeRange> ranges;
            if (IsHoliday(day))
                return new List<TimeRange>();
            if (!calendar.Exceptions.TryGetValue(day.Date, out ranges))
            {
                if (calendar.WorkingDays.Count == 0)
                    return new List<TimeRange> { new TimeRange(TimeSpan.Zero, EndOfDay) };
                if (!calendar.WorkingDays.TryGetValue(day.DayOfWeek, out ranges))
                    return new List<TimeRange>();
            }
            return ranges.Select(r => new TimeRange(r.StartTime, r.EndTime == TimeSpan.Zero ? EndOfDay : r.EndTime))
                .Where(r => r.EndTime > r.StartTime).OrderBy(r => r.StartTime).ToList();
        }

        /// <summary>The working time between two moments.</summary>
        internal TimeSpan WorkingTime(DateTime from, DateTime to)
        {
            TimeSpan total = TimeSpan.Zero;
            for (DateTime day = from.Date; day < to; day = day.AddDays(1))
            {
                foreach (var range in Ranges(day))
                {
                    DateTime start = day + range.StartTime < from ? from : day + range.StartTime;
                    DateTime end = day + range.EndTime > to ? to : day + range.EndTime;
                    if (end > start)
                        total += end - start;
                }
            }
            return total;
        }
    }
}
