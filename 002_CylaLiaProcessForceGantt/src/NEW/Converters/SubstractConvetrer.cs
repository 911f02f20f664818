/*
 * Builds a Thickness from bound doubles. With the parameter "Expander" it sets a left and top
 * margin from four values. Otherwise it sets a top margin that subtracts the third value when
 * there are exactly three values or when the fourth value is non-zero.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    public class SubstractConvetrer : IMultiValueConverter
    {
        /// <summary>
        /// Every value is expected to be a double; while any value is unset or of another type,
        /// the binding target is left unset.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (Array.Exists(values, v => !(v is double)))
                return DependencyProperty.UnsetValue;

            // The Expander form reads values[0] to values[3], so it needs at least four values.
            if ((string)parameter == "Expander")
            {
                var finish = (double)values[2];

                var expander = (double)values[3];

                // A non-zero fourth value gives a top of 0; a zero value gives finish minus 7, so
                // finish 50 gives a top of 43.
                if (expander != 0)
                {
                    expander = 0;
                }
                else
                {
                    expander = finish - 7;
                }

                // The left margin is the first value plus half the second, minus 20; for example,
                // 100 and 30 give 95.
                return new Thickness((double)values[0] + (double)values[1] / 2 - 20, expander, 0, 0);
            }
            else
            {
                if (values.Length == 3)
                    return new Thickness(0, (double)values[0] + (double)values[1] - (double)values[2], 0, 0);

                var expanded = (double)values[3] != 0;
                if (expanded)
                {
                    return new Thickness(0, (double)values[0] + (double)values[1] - (double)values[2], 0, 0);
                }
                else
                {
                    // A zero fourth value leaves only the first value as the top margin.
                    return new Thickness(0, (double)values[0], 0, 0);
                }
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
