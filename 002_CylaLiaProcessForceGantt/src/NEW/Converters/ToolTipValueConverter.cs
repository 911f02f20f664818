/*
 * Looks up one cell of a presentation row for a binding. The parameter has the form type_id, and
 * the row's entry with that ID is found; type V yields its text, any other type yields its tooltip
 * text, and a missing entry yields an empty string.
 */
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.Gantt.NEW.Data.Presentation;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    public class ToolTipValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // E.g. the parameter "V_Qty" gives type "V" and id "Qty"; a parameter without an
            // underscore makes key[1] throw.
            var key = parameter.ToString().Split('_');

            var id = key[1];
            var type = key[0];

            var row = (PresentationRow)value;

            var item = row.Row.FirstOrDefault(p => p.ID == id);
            if (item == null)
            {
                return "";
            }

            if (type == "V")
            {
                return item.Text;
            }

            return item.ToolTipText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
