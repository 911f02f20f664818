/*
 * Supplies the text shown for a search field in a combo box. It returns the field's
 * PropertyDescription only when the second value is a TaskSortManager that has a ResourceEntity.
 * Unset inputs give null, while missing or wrong-typed values give an empty string. Exceptions are
 * logged and shown in a message box.
 */
using System;
using System.Windows;
using System.Windows.Data;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.Internals;
using CylaLia.ProcessForce.Gantt.ui.Helpers;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    class SerchComboPropertyDescriptionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Null is returned here, unlike the empty string for wrong types below.
                if (!ConverterHelper.AreValuesSet(values))
                    return null;
                ITaskFieldSerchType AllParams = values[0] as ITaskFieldSerchType;
                TaskSortManager AllParams1 = values[1] as TaskSortManager;


                // Both casts use "as", so a value of the wrong type appears here as null and
                // yields an empty string, not an exception.
                if (AllParams1 == null || AllParams == null || AllParams1.ResourceEntity == null)
                    return string.Empty;
                var ent = AllParams1.ResourceEntity.Item;

                return AllParams.PropertyDescription;
            }
            catch (Exception e)
            {
                // A failure is logged under this converter's name and shown in a message box, and
                // the text then falls back to empty.
                ExceptionHanlder.AddErrorToEventLog("SerchComboPropertyDescriptionConverter", e);
                MessageBox.Show("SerchComboPropertyDescriptionConverter", "", MessageBoxButton.OK, MessageBoxImage.Error);
                return string.Empty;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
