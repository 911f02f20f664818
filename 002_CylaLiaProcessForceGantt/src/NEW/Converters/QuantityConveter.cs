/*
 * Formats a double as text and parses it back, using the global number settings on GantModel
 * (decimal places, decimal separator, group separator) instead of the culture the binding passes
 * in. NaN shows as an empty string, and an empty or unparsable string converts back to NaN, so "no
 * value" survives a round trip. The format is rebuilt on every call, so a change to the GantModel
 * settings applies from the next conversion on.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    class QuantityConveter : IValueConverter
    {
        #region Interface Implementation

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The invariant culture's NumberFormatInfo is read-only, so it is cloned before the
            // separators and digit count are set; setting them on the shared instance would throw.
            NumberFormatInfo numberFormatInfo = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            numberFormatInfo.NumberDecimalDigits = GantModel.DecimalPlaces;
            numberFormatInfo.NumberDecimalSeparator = GantModel.DecimalSeparator;
            numberFormatInfo.NumberGroupSeparator = GantModel.ThousendSeparator;
            var q = (double)value;
            // The "N" format adds group separators and rounds to NumberDecimalDigits; for example,
            // with 2 places, "," as decimal and "." as group separator, 1234.5 becomes "1.234,50".
            return (double.IsNaN(q)) ? string.Empty : q.ToString("N", numberFormatInfo);
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            try
            {
                // The same three settings as in Convert are applied, so text produced by Convert
                // parses back with the same separators.
                var numberFormatInfo = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
                numberFormatInfo.NumberDecimalDigits = GantModel.DecimalPlaces;
                numberFormatInfo.NumberDecimalSeparator = GantModel.DecimalSeparator;
                numberFormatInfo.NumberGroupSeparator = GantModel.ThousendSeparator;
                var s = (string)value;
                return (string.IsNullOrEmpty(s)) ? double.NaN : double.Parse(s, numberFormatInfo);
            }
            catch
            {
                // Any failure, such as a value that is not a string or text that does not parse,
                // yields NaN rather than an exception.
                return double.NaN;
            }
        }

        #endregion Interface Implementation
    }
}
