/*
 * Draws a relation line between two tasks shown in resource rows of an ExtendedResource view. From
 * the RelationInfo it maps both tasks' start, finish and midpoint to x. It finds each task's row
 * from its first assignment's resource and takes that row's top from TaksTopConverter. The points
 * run along the from task's span, back to its middle, across to the middle of the to task and
 * along its span.
 */
using CylaLia.ProcessForce.Gantt.NEW.Controls;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model;
using DlhSoft.Windows.Controls;
using DlhSoft.Windows.Data;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    class PF_RelationsConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var timeIntervalBandCollection = (TimeIntervalBandCollection)values[6];
                var lstView = values[7] as ExtendedResource;
                var info = values[5] as RelationInfo;
                var X1 = timeIntervalBandCollection.GetPosition(info.From.Start, false);
                var X2 = timeIntervalBandCollection.GetPosition(info.From.Finish, false);
                // Midpoint of the from span; for 100 to 200 it is 150.
                var X3 = X1 + (X2 - X1) / 2;
                var Y1 = timeIntervalBandCollection.GetPosition(info.To.Start, false);
                var Y2 = timeIntervalBandCollection.GetPosition(info.To.Finish, false);
                var Y3 = Y1 + (Y2 - Y1) / 2;
                var ta = lstView.GetEntity(info.From.Assignments.First().ResourceItem);
                var tb = lstView.GetEntity(info.To.Assignments.First().ResourceItem);
                var X4 = TaksTopConverter.GetTopPosition(ta, lstView);
                var Y4 = TaksTopConverter.GetTopPosition(tb, lstView);
                // The upper row's y is moved down by ItemHeight, so the line joins the bottom of
                // the upper row to the top of the lower one. With equal tops the from row gets its
                // bottom.
                if (X4 > Y4)
                {
                    Y4 = Y4 + lstView.ItemHeight;
                }
                else
                {
                    X4 = X4 + lstView.ItemHeight;
                }
                PointCollection collection = new PointCollection();

                collection.Add(new Point(X1, X4));
                collection.Add(new Point(X2, X4));
                collection.Add(new Point(X3, X4));
                collection.Add(new Point(Y3, Y4));
                collection.Add(new Point(Y1, Y4));
                collection.Add(new Point(Y2, Y4));

                return collection;
            }
            catch (Exception ex)
            {
                // Any failure, such as a task with no assignments making First throw, gives an
                // empty collection.
                return new PointCollection();
            }

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
