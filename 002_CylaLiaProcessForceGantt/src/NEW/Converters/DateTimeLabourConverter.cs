/*
 * Blanks a date for labour work. values[0] is the date and values[1] a DlhSoft Task whose Item is
 * a TaskItem. Null comes back for resource tasks of Labour type and for operations flagged
 * IsAloneLabourOperation. Every other case passes values[0] through.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using System;
using System.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    public class DateTimeLabourConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!ConverterHelper.AreValuesSet(values))
                return null;
            var taskItem = (values[1] as DlhSoft.Windows.Data.Task).Item as TaskItem;
            bool showLabourDetails = false;
            if (taskItem.Type == TaskType.Resource)
            {
                showLabourDetails = taskItem.ResourceType == ResourceType.Labour;
            }
            else if (taskItem.Type == TaskType.Operation)
            {
                showLabourDetails = taskItem.IsAloneLabourOperation;
            }
            if (showLabourDetails)
            {
                return null;
            }

            return values[0];
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Going back, null or DateTime.MinValue yields null. Any other value is returned as a
            // one-element array, which maps only to the first binding.
            if (value == null || (DateTime)value == DateTime.MinValue)
                return null;
            return new object[1] { value };
        }
    }
}
