/*
 * Picks a brush for a resource code from a palette of brushes, using a dictionary that maps each
 * code to a color index. The index wraps around the palette length, so any non-negative index
 * selects a brush.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    public class ResourceColorPalleteConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (ConverterHelper.AreValuesSet(values))
            {
                var Pallete = values[0] as SolidColorBrush[];
                var ColorIndexByCode = values[1] as Dictionary<string, int>;
                var ResourceCode = values[2].ToString();
                if (ColorIndexByCode.ContainsKey(ResourceCode))
                {
                    // For example, index 7 with a palette of 5 brushes selects Pallete[2].
                    var colorAssignement = ColorIndexByCode[ResourceCode] % Pallete.Count();
                    return  Pallete[colorAssignement];

                }
                // Black marks a code that has no entry in the dictionary; white at the end is
                // returned while any input is still unset.
                return Brushes.Black;
            }
            return Brushes.White;
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
          object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
