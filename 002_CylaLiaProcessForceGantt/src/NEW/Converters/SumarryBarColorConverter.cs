/*
 * Chooses the brush for a manufacturing-order summary bar from the order's status. The parameter
 * "stroke" selects the outline brush from ColorsClass, and any other parameter selects the fill
 * brush. Only Scheduled, Released and Started get their own colours. Tasks that are not
 * MO_Summary, the statuses NotScheduled, Finished and Closed, unknown statuses, and values that
 * are not an IPFTaskItem all give black.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.UI.Base;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    public class SumarryBarColorConverter : IValueConverter
    {
        #region Interface Implementation

        public object Convert(
        object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A value that is not an IPFTaskItem becomes null here, and reading its Type
                // throws; the catch then returns black.
                IPFTaskItem task = value as IPFTaskItem;
                if (task.Type == TaskType.MO_Summary)
                {
                    switch (task.ManufacturingOrderStatus)
                    {
                        case ManufacturingOrderStatus.NotScheduled:
                            return Brushes.Black;
                        case ManufacturingOrderStatus.Scheduled:
                            // The parameter is cast to string, so a non-string parameter throws
                            // and the bar turns black through the catch.
                            if ((string)parameter == "stroke")
                            {
                                return ColorsClass.ScheduledStroke;
                            }
                            else
                            {
                                return ColorsClass.Scheduled;
                            }

                        case ManufacturingOrderStatus.Released:
                            if ((string)parameter == "stroke")
                            {
                                return ColorsClass.ReleasedStroke;
                            }
                            else
                            {
                                return ColorsClass.Released;
                            }

                        case ManufacturingOrderStatus.Started:
                            {
                                if ((string)parameter == "stroke")
                                {
                                    return ColorsClass.StartedStroke;
                                }
                                else
                                {
                                    return ColorsClass.Started;
                                }
                            }

                        // Finished and Closed leave the switch through break and reach the black
                        // brush after it.
                        case ManufacturingOrderStatus.Finished:
                            break;

                        case ManufacturingOrderStatus.Closed:
                            break;

                        default:
                            return Brushes.Black;
                    }
                }
                return Brushes.Black;
            }
            catch
            {
                return Brushes.Black;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack ignores its input and returns the Color black, not a brush.
            return Colors.Black;
        }

        #endregion Interface Implementation
    }
}
