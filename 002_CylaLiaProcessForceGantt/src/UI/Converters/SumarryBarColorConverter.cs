/*
 * WPF value converter that picks a summary bar brush from a task item's manufacturing order
 * status. The converter parameter chooses the part: the string "stroke" returns the darker outline
 * brush from ColorsClass, any other string or null returns the fill.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.UI.Base;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace CylaLia.ProcessForce.Gantt.UI.Converters
{
    public class SumarryBarColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                TaskItem task = value as TaskItem;
                // Only manufacturing-order tasks get status colours; all other task types are
                // black.
                if (task.Type == TaskType.ManufacturingOrder)
                {
                    switch (task.ManufacturingOrderStatus)
                    {

                        case ManufacturingOrderStatus.NotScheduled:
                            break;
                        case ManufacturingOrderStatus.Scheduled:
                            // A Scheduled order with parameter "stroke" gets ScheduledStroke; with
                            // a null parameter, null != "stroke" holds, so it gets the yellow
                            // fill. A non-string parameter throws on the cast and ends up black.
                            return (string)parameter != "stroke" ? ColorsClass.Scheduled : ColorsClass.ScheduledStroke;
                        case ManufacturingOrderStatus.Released:
                            return (string)parameter != "stroke" ? ColorsClass.Released : ColorsClass.ReleasedStroke;
                        case ManufacturingOrderStatus.Started:
                            return (string)parameter != "stroke" ? ColorsClass.Started : ColorsClass.StartedStroke;
                        case ManufacturingOrderStatus.Finished:
                            break;
                        case ManufacturingOrderStatus.Closed:
                            break;
                        default:
                            break;
                    }
                    // NotScheduled, Finished, Closed and any other status fall through to black.
                    return Brushes.Black;
                }
                else return Brushes.Black;
            }
            catch
            {
                // Null or non-TaskItem values throw above and also come out black.
                return Brushes.Black;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns a Color, not a Brush; nothing is parsed back.
            return Colors.Black;
        }
    }
}
