/*
 * WPF value converter that marks a bound task item read-only when its manufacturing order is
 * closed, finished or started, and editable in every other status.
 */
using System;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using System.Windows;
using System.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.UI.Converters
{
    class ManufacturingOrderReadOnlyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                TaskItem task = value as TaskItem;
                return (task.ManufacturingOrderStatus == ManufacturingOrderStatus.Closed || task.ManufacturingOrderStatus == ManufacturingOrderStatus.Finished || task.ManufacturingOrderStatus == ManufacturingOrderStatus.Started) ? true : false;
            }
            catch
            {
                // A null or non-TaskItem value leaves task null, the property access throws, and
                // such input is treated as read-only.
                return true;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; converting back always yields null.
            return null;
        }
    }
}
