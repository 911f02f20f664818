// Replacement of the maker's framework (CylaLia.Core), written from its callers (004
// src/Forms/Custom/GanttChart/GantDataPreparer.MaintenanceOrders.cs: a date and a time column read from a query).
using System;

namespace CylaLia.Core.DI.Tools
{
    public static class SqlCommandTool
    {
        /// <summary>
        /// The date with the hour and minute of the time column: a time held as a date (its time
        /// of day) or as a number (hhmm, 1430 for 14:30).
        /// </summary>
        public static DateTime GetDateTime(DateTime date, object time)
        {
            if (time is DateTime)
            {
                var t = (DateTime)time;
                return new DateTime(date.Year, date.Month, date.Day, t.Hour, t.Minute, 0);
            }
            int hhmm = time == null || time is DBNull ? 0 : Convert.ToInt32(time);
            return new DateTime(date.Year, date.Month, date.Day).AddHours(hhmm / 100).AddMinutes(hhmm % 100);
        }
    }
}
