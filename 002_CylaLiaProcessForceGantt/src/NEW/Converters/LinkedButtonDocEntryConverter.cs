/*
 * Gives the identifier a linked button shows for a TaskItem: the ID for a MOR, the Code for an
 * operation, the ResourceCode for a resource, and an empty string for any other type.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using System;
using System.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    class LinkedButtonDocEntryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var task = (TaskItem)value;

                switch (task.Type)
                {
                    case TaskType.MOR:
                        return task.ID;

                    case TaskType.Operation:
                        return task.Code;

                    case TaskType.Resource:
                        return task.ResourceCode;

                    default:
                        return string.Empty;
                }
            }
            catch (Exception e)
            {
                // Failures, such as a null or non-TaskItem value, are logged with the exception
                // message as source and end in an empty string, without a message box.
                ui.Helpers.ExceptionHanlder.AddErrorToEventLog(e.Message, e);
            }

            return string.Empty;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }


    }
}
