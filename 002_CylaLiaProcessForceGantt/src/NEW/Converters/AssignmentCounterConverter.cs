/*
 * Shows, as text, how many assignments a resource has. values[0] is the GantModel and values[1] a
 * resource code string. The resource is found among the model's ResourceManager resources by the
 * ResourceCode of its Item, and its Assignments.Count is returned as a string. "0" is returned
 * when values are unset, no resource matches, or the resource has no Assignments collection.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DlhSoft.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    public class AssignmentCounterConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (ConverterHelper.AreValuesSet(values))
                {
                    var model = values[0] as GantModel;
                    var rscCode = values[1] as string;
                    // The lambda dereferences the result of an as cast on Item, so a null model,
                    // or a resource whose Item is not a Data.Gantt.Resources.Resource, raises an
                    // exception that the catch turns into "0".
                    var res = model.ResourceManager.Resources.FirstOrDefault(p => ((p.Item as Data.Gantt.Resources.Resource).ResourceCode == rscCode));
                    if (res != null)
                    {
                        var r = res;
                        if (r.Assignments != null)
                        {
                            var result = r.Assignments.Count;
                            return result.ToString();
                        }
                    }

                    return "0";
                }
                return "0";
            }
            catch (Exception e)
            {

                ui.Helpers.ExceptionHanlder.AddErrorToEventLog("AssignmentCounterConverter", e);
                System.Windows.MessageBox.Show("AssignmentCounterConverter", "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return "0";
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
