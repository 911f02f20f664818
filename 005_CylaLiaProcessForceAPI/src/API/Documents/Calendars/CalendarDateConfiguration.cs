using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.API.Documents.Calendars
{
    /// <summary>
    /// A calendar as the calendar views read it: the holidays (dates), the dated working hours
    /// exceptions and the working hours of each weekday, as time ranges.
    /// </summary>
    public abstract class CalendarDateConfiguration
    {
        protected CalendarDateConfiguration()
        {
            Holidays = new HashSet<DateTime>();
            Exceptions = new Dictionary<DateTime, List<TimeRange>>();
            WorkingDays = new Dictionary<DayOfWeek, List<TimeRange>>();
        }

        public HashSet<DateTime> Holidays { get; private set; }

        public Dictionary<DateTime, List<TimeRange>> Exceptions { get; private set; }

        public Dictionary<DayOfWeek, List<TimeRange>> WorkingDays { get; private set; }

        /// <summary>Reads a calendar's lines (its WorkingHours, WorkingHoursExceptions and Holidays).</summary>
        protected void Read(IEnumerable<ICalendarWorkingHours> workingHours, IEnumerable<ICalendarWorkingHoursExceptions> exceptions, IEnumerable<ICalendarHolidays> holidays)
        {
            foreach (var line in holidays.Where(p => p.IsRowFilled()))
            {
                Holidays.Add(line.U_Date.Date);
            }
            foreach (var line in exceptions.Where(p => p.IsRowFilled()))
            {
                if (!Exceptions.ContainsKey(line.U_Date.Date))
                {
                    Exceptions.Add(line.U_Date.Date, new List<TimeRange>());
                }
                Exceptions[line.U_Date.Date].Add(new TimeRange(line.U_FromTime.TimeOfDay, line.U_ToTime.TimeOfDay));
            }
            foreach (var line in workingHours.Where(p => p.IsRowFilled()))
            {
                DayOfWeek day;
                if (!TryGetDay(line.U_Day, out day))
                {
                    continue;
                }
                if (!WorkingDays.ContainsKey(day))
                {
                    WorkingDays.Add(day, new List<TimeRange>());
                }
                WorkingDays[day].Add(new TimeRange(line.U_FromTime.TimeOfDay, line.U_ToTime.TimeOfDay));
            }
        }

        // the day codes of the working hours lines, as the working days replicator reads them (MON, TUE, ...)
        private static bool TryGetDay(string code, out DayOfWeek day)
        {
            foreach (DayOfWeek d in Enum.GetValues(typeof(DayOfWeek)))
            {
                if (string.Equals(d.ToString().Substring(0, 3), code, StringComparison.OrdinalIgnoreCase))
                {
                    day = d;
                    return true;
                }
            }
            day = DayOfWeek.Sunday;
            return false;
        }
    }
}
