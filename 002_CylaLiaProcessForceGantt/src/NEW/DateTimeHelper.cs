using System;

namespace CylaLia.ProcessForce.Gantt.NEW
{
    static class DateTimeHelper
    {
        /// <summary>
        /// Remove sec and msec from Date to work with Limits, where are not sec and msec on precision.
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static DateTime TrimSecounds(this System.DateTime date)
        {
            // Drops seconds and any fraction, e.g. 10:15:42.500 becomes 10:15:00; Kind is not
            // carried over and comes back Unspecified.
            return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0);
        }
    }
}
