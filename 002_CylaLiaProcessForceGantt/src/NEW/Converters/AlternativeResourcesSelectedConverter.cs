/*
 * Tells a multi-binding whether a resource is part of the manufacturing order's resource array.
 * values[0] is the array and values[1] the DlhSoft resource. The result is true only when the
 * resource's Item is a Data.Gantt.Resources.Resource whose ResourceCode matches some entry in the
 * array.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    public class AlternativeResourcesSelectedConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var alternativeResources = (NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrderResources[])values[0];
                var res = (DlhSoft.Windows.Data.Resource)values[1];
                if (res == null || alternativeResources == null)
                    return false;


                if ((res.Item as NEW.Data.Gantt.Resources.Resource) != null)
                {
                    var rcode = (res.Item as NEW.Data.Gantt.Resources.Resource).ResourceCode;

                    return alternativeResources.FirstOrDefault(p => p.ResourceCode == rcode) != null;
                }
                return false;
            }
            catch (Exception error)
            {
            
                // Any exception, such as a failed cast of values[0] or values[1], is written to
                // the event log and shown in an error box, and false is returned so the binding
                // still receives a bool.
                ui.Helpers.ExceptionHanlder.AddErrorToEventLog("AlternativeResourcesSelectedConverter", error);
                System.Windows.MessageBox.Show("AlternativeResourcesSelectedConverter", "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return false;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
