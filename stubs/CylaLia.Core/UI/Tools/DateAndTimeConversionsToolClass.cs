// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Dates and times as the add-on keeps them: a time of day as a number HHmm (830 is 08:30), an
// internal lead time as "days:hours:minutes" and a receive lead time as "hours:minutes" (the
// forms '0:0:0' and '0:0' that the install writes for none).

using System;
using System.Globalization;
using System.Linq;

namespace CylaLia.Core.UI.Tools
{
    public static partial class DateAndTimeConversionsToolClass
    {
        /// <summary>A time of day kept as HHmm (a number or its text).</summary>
        public static TimeSpan ConvertTimeAsNumberToTimeSpanObject(string time)
        {
            if (string.IsNullOrWhiteSpace(time)) return TimeSpan.Zero;
            int value = (int)double.Parse(time.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
            return new TimeSpan(value / 100, value % 100, 0);
        }

        public static DateTime ConvertTimeAsNumberToDateTimeObject(object time)
        {
            return DateTime.Today + ConvertTimeAsNumberToTimeSpanObject(Convert.ToString(time, CultureInfo.InvariantCulture));
        }

        /// <summary>A date and a time of day kept as HHmm, as a query returns them.</summary>
        public static DateTime GetDaateTimeFromQuery(DateTime date, int time)
        {
            return date.Date + ConvertTimeAsNumberToTimeSpanObject(time.ToString(CultureInfo.InvariantCulture));
        }

        public static DateTime MergeDateAndTimeObjectsIntoOne(this DateTime date, DateTime time)
        {
            return date.Date + time.TimeOfDay;
        }

        public static DateTime MergeDateAndTimeObjectsIntoOne(DateTime date, int time)
        {
            return GetDaateTimeFromQuery(date, time);
        }

        public static DateTime? MergeDateAndTimeObjectsIntoOne(DateTime? date, DateTime? time)
        {
            if (date == null) return null;
            return date.Value.Date + (time?.TimeOfDay ?? TimeSpan.Zero);
        }

        public static DateTime? MergeDateAndTimeObjectsIntoOne(DateTime? date, int? time)
        {
            if (date == null) return null;
            return GetDaateTimeFromQuery(date.Value, time ?? 0);
        }

        /// <summary>"days:hours:minutes" or "hours:minutes" as a span; empty is none.</summary>
        public static TimeSpan ConvertLeadTimeToTimeSpan(string leadTime)
        {
            int[] parts = LeadTimeParts(leadTime);
            if (parts == null) return TimeSpan.Zero;
            return parts.Length == 3 ? new TimeSpan(parts[0], parts[1], parts[2], 0) : new TimeSpan(parts[0], parts[1], 0);
        }

        public static TimeSpan ConvertLeadTimeToTimeSpan(object leadTime)
        {
            return ConvertLeadTimeToTimeSpan(Convert.ToString(leadTime, CultureInfo.InvariantCulture));
        }

        /// <summary>A span as an internal lead time, "days:hours:minutes".</summary>
        public static string ConvertTimeSpanToLeadTime(TimeSpan leadTime)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}", leadTime.Days, leadTime.Hours, leadTime.Minutes);
        }

        /// <summary>"days:hours:minutes", hours under 24 and minutes under 60.</summary>
        public static bool ValidateInternalLeadTime(string leadTime)
        {
            int[] parts = LeadTimeParts(leadTime);
            return parts != null && parts.Length == 3 && parts[1] < 24 && parts[2] < 60;
        }

        /// <summary>"hours:minutes", minutes under 60.</summary>
        public static bool ValidateReceiveLeadTime(string leadTime)
        {
            int[] parts = LeadTimeParts(leadTime);
            return parts != null && parts.Length == 2 && parts[1] < 60;
        }

        private static int[] LeadTimeParts(string leadTime)
        {
            if (string.IsNullOrWhiteSpace(leadTime)) return null;
            string[] texts = leadTime.Trim().Split(':');
            if (texts.Length < 2 || texts.Length > 3) return null;
            int[] parts = new int[texts.Length];
            for (int i = 0; i < texts.Length; i++)
            {
                if (!int.TryParse(texts[i], NumberStyles.None, CultureInfo.InvariantCulture, out parts[i])) return null;
            }
            return parts;
        }

        /// <summary>A time typed as "8", "830", "0830" or "8:30", as "HH:mm"; empty (and error true) when it is no time of day.</summary>
        public static string ConvertAndValidateTimeEntryForSAPFormat(string time, out bool error)
        {
            error = !TryParseTime(time, out TimeSpan value);
            return error ? string.Empty : value.ToString(@"hh\:mm", CultureInfo.InvariantCulture);
        }

        public static string GetTimeStringFromString(string time)
        {
            return ConvertAndValidateTimeEntryForSAPFormat(time, out bool error);
        }

        private static bool TryParseTime(string time, out TimeSpan value)
        {
            value = TimeSpan.Zero;
            if (string.IsNullOrWhiteSpace(time)) return false;
            string text = time.Trim();
            int hours, minutes;
            if (text.Contains(":"))
            {
                string[] parts = text.Split(':');
                if (parts.Length != 2 || !int.TryParse(parts[0], out hours) || !int.TryParse(parts[1], out minutes)) return false;
            }
            else
            {
                if (!text.All(char.IsDigit) || text.Length > 4) return false;
                int number = int.Parse(text, CultureInfo.InvariantCulture);
                if (text.Length <= 2)
                {
                    hours = number;
                    minutes = 0;
                }
                else
                {
                    hours = number / 100;
                    minutes = number % 100;
                }
            }
            if (hours < 0 || hours > 23 || minutes < 0 || minutes > 59) return false;
            value = new TimeSpan(hours, minutes, 0);
            return true;
        }

        /// <summary>The time of day of a date and time as the grids show it (the 24- or 12-hour clock).</summary>
        public static string GetTimeFromDateTimeObject(DateTime time, bool h24)
        {
            return time.ToString(h24 ? "HH:mm" : "hh:mmtt", CultureInfo.InvariantCulture);
        }

        /// <summary>The time of day in the company's time format (its 24-hour setting).</summary>
        public static string GetTimeFromDateTimeObject(DateTime time, DateTimeFormattingSapSettings format)
        {
            return GetTimeFromDateTimeObject(time, format.h24);
        }

        /// <summary>A date as the data sources keep it (yyyyMMdd); none is empty.</summary>
        public static string GetDateStringFromDateTimeObject(DateTime? date)
        {
            return date.HasValue ? date.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture) : string.Empty;
        }

        /// <summary>A date that is set (not empty, not the zero date).</summary>
        public static bool IsValidDate(DateTime? date)
        {
            return date.HasValue && date.Value > new DateTime(1900, 1, 1);
        }

        /// <summary>A date kept as yyyyMMdd and a time typed or kept as HHmm/HH:mm.</summary>
        public static DateTime ConvertDateAndTimeStringsToDateTimeObject(string date, string time)
        {
            DateTime day = DateTime.ParseExact(date.Trim(), new[] { "yyyyMMdd", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
            return TryParseTime(time, out TimeSpan value) ? day + value : day;
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.UI.Tools
{
    public static partial class DateAndTimeConversionsToolClass
    {
        /// <summary>A time of day as the grids show it (the company's 24- or 12-hour clock), on today's date.</summary>
        public static DateTime ConvertTimeStringToDateTimeObject(string time, DateTimeFormattingSapSettings settings)
        {
            if (string.IsNullOrWhiteSpace(time)) return DateTime.Today;
            DateTime value;
            if (DateTime.TryParseExact(time.Trim(), new[] { settings.timeFormat, "HH:mm", "hh:mmtt", "hh:mm tt", "H:mm" }, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out value))
                return DateTime.Today + value.TimeOfDay;
            return DateTime.Today + DateTime.Parse(time, CultureInfo.InvariantCulture).TimeOfDay;
        }
    }
}
