/*
 * Turns a list of manufacturing order statuses into a list of their translated names, in the same
 * order, using the model bound as the second value. ConvertBack throws, so the conversion is
 * one-way.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    class MORStatusesConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var model = values[1] as GantModel;
                var statuses = values[0] as List<ManufacturingOrderStatus>;
                List<String> results = new List<string>();
                foreach (ManufacturingOrderStatus status in statuses)
                {
                    results.Add(model.GetTranslation(model.GetPath(status.ToString())));
                }
                return results;
            }
            catch
            {
                // If either value is not of the expected type, the as casts give null and the loop
                // or lookup throws. The binding then receives null.
                return null;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
