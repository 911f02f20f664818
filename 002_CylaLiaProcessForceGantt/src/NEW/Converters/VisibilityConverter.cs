/*
 * Converts between bool and Visibility in both directions, with the parameter "!" inverting the
 * bool. False maps to Collapsed, not Hidden.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType == typeof(Visibility))
            {
                bool visibility;

                // Any parameter other than "!" is ignored, so the bool is used as is.
                if (parameter != null)
                    visibility = parameter.Equals("!") ? !(bool)value : (bool)value;
                else
                    visibility = (bool)value;

                if (visibility)
                    return Visibility.Visible;
                return Visibility.Collapsed;

            }
            // When the target is not Visibility, the value is read as a Visibility and mapped back
            // to a bool, with Hidden and Collapsed both giving false.
            return (Visibility)value == Visibility.Visible;
        }

        /// <summary>
        /// Repeats the bool-to-Visibility path whatever the target type is, so it expects a bool
        /// value.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool visibility;

            if (parameter != null)
                visibility = parameter.Equals("!") ? !(bool)value : (bool)value;
            else
                visibility = (bool)value;

            if (visibility)
                return Visibility.Visible;
            return Visibility.Collapsed;
        }
    }
}
