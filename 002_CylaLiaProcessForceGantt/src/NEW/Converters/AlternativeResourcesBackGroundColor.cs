/*
 * Picks the background brush for a resource row. values[0] is the array of manufacturing-order
 * resources, values[1] the DlhSoft resource, and values[2] and values[3] the alternative and
 * normal brushes. The resource's Item is looked up in the array by ResourceCode. No match gives
 * Transparent, a match flagged ValidalternatoiveResource gives the alternative brush, and any
 * other match gives the normal brush.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    public class AlternativeResourcesBackGroundColor : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var alternativeResources = (NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrderResources[])values[0];
            var res = (DlhSoft.Windows.Data.Resource)values[1];
            var trans = System.Windows.Media.Brushes.Transparent;
            var alternativeColor = values[2] as System.Windows.Media.Brush;
            var normalColor = values[3] as System.Windows.Media.Brush;
            if (res == null || alternativeResources == null)
                return trans;
            if ((res.Item as NEW.Data.Gantt.Resources.Resource) != null)
            {

                var rcode = (res.Item as NEW.Data.Gantt.Resources.Resource).ResourceCode;
                // Only the first entry with the code is used, so when codes repeat, a later
                // entry's flag has no effect.
                var el = alternativeResources.FirstOrDefault(p => p.ResourceCode == rcode);
                if (el == null)
                    return trans;
                else if (el.ValidalternatoiveResource)
                    return alternativeColor;
                return normalColor;

            }
            return trans;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
