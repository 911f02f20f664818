using System;
using System.Globalization;
using System.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    /// <summary>
    /// Pixels per minute of the time line slider: its width over the minutes between the slider's
    /// first and last date (values: ActualWidth, SliderMinValue, SliderMaxValue, SelectedStartDate;
    /// the last only makes the ratio be read again). Zero while the slider has no width or no range.
    /// </summary>
    public class TimeLineRatioConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 3 || !(values[0] is double) || !(values[1] is DateTime) || !(values[2] is DateTime))
                return 0M;
            var width = (double)values[0];
            var minutes = ((DateTime)values[2] - (DateTime)values[1]).TotalMinutes;
            if (width <= 0 || minutes <= 0 || double.IsNaN(width))
                return 0M;
            return (decimal)width / (decimal)minutes;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
