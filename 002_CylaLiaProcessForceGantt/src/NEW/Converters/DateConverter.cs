/*
 * Formats DateTime values as text and parses text back, using four static settings shared by every
 * instance: date format, separator, time format and the 24-hour flag. These must be set before the
 * first conversion. Both directions delegate to UnifyDatesHelper, passing true as its last
 * argument whenever the binding supplies a non-empty string parameter.
 */
using System;
using System.Windows;
using System.Windows.Data;


namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    public class DateConverter : IValueConverter
    {

        public static string dateSeparator;
        public static string dateFormat;
        public static string timeFormat;
        public static bool h24;

        /// <summary>
        /// Each '-' in dateFormat is replaced by the separator. For example, "dd-MM-yyyy" with "/"
        /// and time format "HH:mm" gives "dd/MM/yyyy HH:mm", and the date-only property gives
        /// "dd/MM/yyyy".
        /// </summary>
        public static string DateTimePikcerFormat { get { return (dateFormat.Replace("-", dateSeparator) + " " + timeFormat); } }
        public static string DatePikcerFormat { get { return (dateFormat.Replace("-", dateSeparator)); } }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (ConverterHelper.IsValueSet(value))
            {
                try
                {
                    // DateTime.MinValue, the last calendar day of DateTime.MaxValue and the OLE
                    // Automation zero date all show as blank. A value that is not a DateTime fails
                    // the cast, and the catch also returns an empty string.
                    if (((DateTime)value).Date == DateTime.MinValue || ((DateTime)value).Date == DateTime.MaxValue.Date || ((DateTime)value).Date == DateTime.FromOADate(0))
                        return "";
                    if (string.IsNullOrEmpty((string)parameter))
                        return Controls.Helpers.UnifyDatesHelper.Conversion((DateTime)value, dateFormat, dateSeparator, timeFormat, h24, false);
                    else
                        return Controls.Helpers.UnifyDatesHelper.Conversion((DateTime)value, dateFormat, dateSeparator, timeFormat, h24, true);
                }
                catch
                {
                    return "";
                }
            }
            else
                return "";



        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (!ConverterHelper.IsValueSet(value))
                return DateTime.MinValue;
            if (string.IsNullOrEmpty((string)value))
                return DateTime.MinValue;

            try
            {
                if (string.IsNullOrEmpty((string)parameter))
                    return Controls.Helpers.UnifyDatesHelper.ConversionBack((string)value, dateFormat, dateSeparator, timeFormat, h24, false);
                else
                    return Controls.Helpers.UnifyDatesHelper.ConversionBack((string)value, dateFormat, dateSeparator, timeFormat, h24, true);

            }
            catch (Exception)
            {

                // A parse failure returns UnsetValue rather than MinValue, so the binding receives
                // no value instead of a placeholder date.
                return DependencyProperty.UnsetValue;
            }

        }
    }
}
