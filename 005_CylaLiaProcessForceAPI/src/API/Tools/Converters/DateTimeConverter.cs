using System;
using System.Globalization;
using CylaLia.ProcessForce.API.Configuration;

namespace CylaLia.ProcessForce.API.Tools.Converters
{
    /// <summary>Dates and times as the screens show them.</summary>
    public static class DateTimeConverter
    {
        /// <summary>The name of the date's month in the user's language.</summary>
        public static string GetMonthName(DateTime date)
        {
            return CultureInfo.CurrentUICulture.DateTimeFormat.GetMonthName(date.Month);
        }

        /// <summary>The company's time format (24 or 12 hours) as a .NET format.</summary>
        public static string GetTimeFormat(string token)
        {
            return ConfigurationHolder.Configuration[token].TimeFormat;
        }

        /// <summary>
        /// A time stored as a number HHMM (1435 = 14:35) as a DateTime of that time; an empty value
        /// is midnight.
        /// </summary>
        public static DateTime ConvertTimeAsNumberToDateTimeObject(object time)
        {
            int value = time == null || time is DBNull || Convert.ToString(time, CultureInfo.InvariantCulture).Length == 0
                ? 0
                : Convert.ToInt32(time, CultureInfo.InvariantCulture);
            int minutes = value % 100;
            return DateTime.MinValue.AddHours((value - minutes) / 100).AddMinutes(minutes);
        }
    }
}
