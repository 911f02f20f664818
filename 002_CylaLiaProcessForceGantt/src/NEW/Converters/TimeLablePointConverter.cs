/*
 * Builds the polygon outline for a time label from two doubles, min and max. The outline runs from
 * (0,0) down to (0,max) and over to x 12 at min minus the marker height. It then comes to a tip at
 * (9,min) and goes back through (6, min - 6) to (0, min - 6). The point at x 12 appears twice.
 * Unset inputs give null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    class TimeLablePointConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!ConverterHelper.AreValuesSet(values)) return null;
            // Both values must be doubles; the casts are not guarded, so another type throws out
            // of Convert.
            double min = (double)values[0];
            double max = (double)values[1];
            // The tip at (9,min) lies 6 units below the edge at min - 6 that spans x 6 to 12; for
            // example, min 30 puts that edge at y 24.
            double markerHeight = 6;

            PointCollection arrowHead = new PointCollection
                {
                    new Point(0,0),
                    new Point(0,max),
                    new Point(12,min-markerHeight),
                    new Point(12,min-markerHeight),
                    new Point(9,min),
                    new Point(6,min-markerHeight),
                    new Point(0,min-markerHeight),
                };
            return arrowHead;
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
          object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
