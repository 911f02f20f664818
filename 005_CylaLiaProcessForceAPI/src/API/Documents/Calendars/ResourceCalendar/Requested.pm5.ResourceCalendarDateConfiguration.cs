using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar
{
    /// <summary>
    /// A resource's calendar as the resource calendar view reads it: the holidays (dates), the
    /// dated working hours exceptions and the working hours of each weekday, as time ranges (as
    /// the employee calendar's date configuration reads an employee's).
    /// </summary>
    public class ResourceCalendarDateConfiguration
    {
        public ResourceCalendarDateConfiguration(string token, string resourceCode)
        {
            Holidays = new HashSet<DateTime>();
            Exceptions = new Dictionary<DateTime, List<TimeRange>>();
            WorkingDays = new Dictionary<DayOfWeek, List<TimeRange>>();
            var calendar = UdoFactoryClass.CreateDocument(token, ObjectTypes.ResourceCalendar) as IResourceCalendar;
            if (!calendar.GetByResourceCode(resourceCode))
            {
                return;
            }
            foreach (var line in calendar.Holidays.Where(p => p.IsRowFilled()))
            {
                Holidays.Add(line.U_Date.Date);
            }
            foreach (var line in calendar.WorkingHoursExceptions.Where(p => p.IsRowFilled()))
            {
                if (!Exceptions.ContainsKey(line.U_Date.Date))
                {
                    Exceptions.Add(line.U_Date.Date, new List<TimeRange>());
                }
                Exceptions[line.U_Date.Date].Add(new TimeRange(line.U_FromTime.TimeOfDay, line.U_ToTime.TimeOfDay));
            }
            foreach (var line in calendar.WorkingHours.Where(p => p.IsRowFilled()))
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

        public HashSet<DateTime> Holidays { get; private set; }

        public Dictionary<DateTime, List<TimeRange>> Exceptions { get; private set; }

        public Dictionary<DayOfWeek, List<TimeRange>> WorkingDays { get; private set; }

        // the day codes of the working hours lines (MON, TUE, ...), as the employee calendar's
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
