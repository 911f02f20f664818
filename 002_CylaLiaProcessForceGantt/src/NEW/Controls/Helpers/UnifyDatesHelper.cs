/*
 * Formats and parses dates with a format string that uses "-" as a placeholder for the date
 * separator, always under the invariant culture; the shorter overloads take format, separator and
 * time format from DateConverter's static settings.
 */
using System;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls.Helpers
{
    public static class UnifyDatesHelper

    {
        public static string Conversion(DateTime dateTime, string dateFormat, string dateSeparator, string timeFormat, bool h24, bool considerTime = false)

        {
            if (!considerTime)
            {
                // The placeholder is swapped for the configured separator, for example
                // "dd-MM-yyyy" with "." gives "dd.MM.yyyy".
                return dateTime.ToString(dateFormat.Replace("-", dateSeparator), System.Globalization.CultureInfo.InvariantCulture);
            }

            return dateTime.ToString(dateFormat.Replace("-", dateSeparator) + " " + timeFormat, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string Conversion(this DateTime dateTime, bool considerTime = false)

        {
            return Conversion(dateTime, NEW.Converters.DateConverter.dateFormat, NEW.Converters.DateConverter.dateSeparator, NEW.Converters.DateConverter.timeFormat, NEW.Converters.DateConverter.h24, considerTime);
        }

        public static DateTime ConversionBack(string dateTimeInString, string dateFormat, string dateSeparator, string timeFormat, bool h24, bool considerTime = false)
        {
            if (!considerTime)
            {
                // The reverse swap turns the separator back into "-" so the text matches
                // dateFormat; ParseExact throws FormatException when it does not.
                return DateTime.ParseExact(dateTimeInString.Replace(dateSeparator, "-"), dateFormat, System.Globalization.CultureInfo.InvariantCulture);
            }

            // With time, the text must hold the date, one space, then the time in timeFormat.
            return DateTime.ParseExact(dateTimeInString.Replace(dateSeparator, "-"), dateFormat + " " + timeFormat, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static DateTime ConversionBack(string dateTimeInString, bool considerTime = false)
        {
            return ConversionBack(dateTimeInString, NEW.Converters.DateConverter.dateFormat, NEW.Converters.DateConverter.dateSeparator, NEW.Converters.DateConverter.timeFormat, NEW.Converters.DateConverter.h24, considerTime);
        }
    }
}
