/*
 * Multi-value converter that scales a width by the ratio of values[2] to values[1]. It accepts
 * either TimeSpans, compared in seconds, or doubles. Unset inputs or a zero divisor give 0.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    public class WidthPercentageConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (ConverterHelper.AreValuesSet(values))
            {

                var width = (double)values[0];

                // The type of values[1] chooses the branch, and values[2] is cast to that same
                // type.
                if (values[1] is TimeSpan)
                {
                    var value = (TimeSpan)values[1];
                    var maximumValue = (TimeSpan)values[2];
                    var valueD = value.TotalSeconds;
                    var masTimeSpan = maximumValue.TotalSeconds;

                    if (valueD == 0)
                    {
                        return 0d;
                    }
                    // E.g. width 200, value 4 h and maximum 1 h give 3600 * 200 / 14400 = 50.
                    return masTimeSpan * width / valueD;
                }
                else
                {
                    var value = (double)values[1]; // required
                    var maximum = (double)values[2];

                    if (value == 0)
                    {
                        return 0d;
                    }
                    // E.g. width 200, value 50 and maximum 10 give 10 * 200 / 50 = 40.
                    return maximum * width / value;
                }

            }

            return 0d;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
