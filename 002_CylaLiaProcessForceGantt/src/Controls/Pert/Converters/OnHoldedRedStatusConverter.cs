/*
 * Picks one of two color strings set on the converter: OnHoldedColor when the bound value is
 * boolean true, StandardColor otherwise. ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.Controls.Pert.Converters
{
    internal class OnHoldedRedStatusConverter : IValueConverter
    {
        public string StandardColor { get; set; }
        public string OnHoldedColor { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as-cast sends null, false and any non-bool value to the StandardColor branch.
            if (value as bool? == true)
            {
                return OnHoldedColor;
            }
            return StandardColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
