// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
using System;
using System.Globalization;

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
