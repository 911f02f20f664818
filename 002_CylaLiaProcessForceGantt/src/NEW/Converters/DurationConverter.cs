/*
 * Shows a TimeSpan as whole hours and minutes, and parses typed text back into a TimeSpan.
 */
using DlhSoft.Windows.Controls;
using DlhSoft.Windows.Data;
using System;
using System.Windows.Data;
using System.Text.RegularExpressions;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    class DurationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var d = (TimeSpan)value;
            var format = "{0}h {1}m";
            if (parameter != null && !string.IsNullOrEmpty(parameter.ToString()))
                format = parameter.ToString();
            // Hours are truncated toward zero and minutes come from the Minutes component, so 1
            // day 2 h 30 min gives "26h 30m" and -1.5 h gives "-1h -30m". A non-empty parameter
            // replaces the format.
            return string.Format(format.ToString(), System.Convert.ToInt32(d.TotalHours > 0 ? Math.Floor(d.TotalHours) : Math.Ceiling(d.TotalHours)), d.Minutes);

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var input = (string)value;
            input = input.ToLowerInvariant();
            int days = 0, hours = 0, minutes = 0;

            if (Regex.IsMatch(input, @"\d+(?= ?d(ays?)?)"))
            {
                int.TryParse(Regex.Match(input, @"\d+(?= ?d(ays?)?)").Value, out days);
            }
            if (Regex.IsMatch(input, @"\d+(?= ?h(ours?)?)"))
            {
                int.TryParse(Regex.Match(input, @"\d+(?= ?h(ours?)?)").Value, out hours);
            }
            if (Regex.IsMatch(input, @"\d+(?= ?m(inutes?)?)"))
            {
                int.TryParse(Regex.Match(input, @"\d+(?= ?m(inutes?)?)").Value, out minutes);
            }

            // Each unit takes the first number followed by an optional space and its letter or
            // word, and units not found stay 0. So "1 day 2h 30m" gives 26 h 30 min, and minutes
            // past 59 roll into hours.
            return new TimeSpan(24 * days + hours, minutes, 0);

        }
    }
}
