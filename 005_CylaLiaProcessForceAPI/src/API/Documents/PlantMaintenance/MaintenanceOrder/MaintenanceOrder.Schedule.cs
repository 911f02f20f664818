using System;
using System.Globalization;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder
{
    // The order's scheduled end as its screen derives it from the scheduled start, the duration and
    // the hours worked per day (times are held as HHMM, as the client's time fields are).
    public partial class MaintenanceOrder
    {
        /// <summary>
        /// Sets the scheduled end to the scheduled start plus the duration, worked U_HoursPerDay a day
        /// (each full day's share moves the end by one calendar day); without hours per day the
        /// duration runs through. Nothing changes while no start date is set.
        /// </summary>
        public void SetDefaultEndDate()
        {
            if (U_SchStartDate == default(DateTime))
                return;
            DateTime start = U_SchStartDate.Date + TimeOfDay(U_SchStartTime);
            TimeSpan duration = U_Duration;
            TimeSpan perDay = U_HoursPerDay;
            DateTime end;
            if (perDay > TimeSpan.Zero && perDay < TimeSpan.FromDays(1) && duration > perDay)
            {
                long days = duration.Ticks / perDay.Ticks;
                TimeSpan rest = TimeSpan.FromTicks(duration.Ticks % perDay.Ticks);
                if (rest == TimeSpan.Zero)
                {
                    days--;
                    rest = perDay;
                }
                end = start.AddDays(days) + rest;
            }
            else
            {
                end = start + duration;
            }
            U_SchEndDate = end.Date;
            U_SchEndTime = end.Hour * 100 + end.Minute;
        }

        /// <summary>Empty when the scheduled end is not before the scheduled start (or either is not set); else the start the end must not precede.</summary>
        public string CheckScheduledEndDateAndTime()
        {
            if (U_SchStartDate == default(DateTime) || U_SchEndDate == default(DateTime))
                return string.Empty;
            DateTime start = U_SchStartDate.Date + TimeOfDay(U_SchStartTime);
            DateTime end = U_SchEndDate.Date + TimeOfDay(U_SchEndTime);
            return end >= start ? string.Empty : start.ToString("g", CultureInfo.CurrentCulture);
        }

        private static TimeSpan TimeOfDay(int hhmm)
        {
            return new TimeSpan(hhmm / 100, hhmm % 100, 0);
        }
    }
}
