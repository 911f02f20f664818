/*
 * Orders a resource's assignments by the start of their parent task. The multi-value Convert wraps
 * the Assignments of the resource in values[0] in a new CollectionViewSource sorted ascending on
 * ParentTask.Start and returns its view. It returns null when values are unset or values[0] is
 * null. A single-value Convert overload sorts an ICollection<Assignment> into an array instead,
 * and logs, reports and returns null on any exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using DlhSoft.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    class AssignementsSortingConverter : IMultiValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var col = (ICollection<Assignment>)value;
                if (col == null)
                    return null;


                // OrderBy is a stable sort, so assignments whose tasks start at the same moment
                // keep their collection order, and ToArray takes a snapshot that does not follow
                // later changes.
                return col.OrderBy(p => p.ParentTask.Start).ToArray();
            }
            catch (Exception e)
            {

                ui.Helpers.ExceptionHanlder.AddErrorToEventLog("AssignementsSortingConverter", e);
                System.Windows.MessageBox.Show("AssignementsSortingConverter", "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return null;
            }


        }
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            return value;
        }
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (ConverterHelper.AreValuesSet(values) && values[0] != null)
            {
                var src = new CollectionViewSource();
                var Res = (Resource)values[0];
                src.Source = Res.Assignments;
                // The sort uses a property path, so the view reads Start through each assignment's
                // ParentTask.
                src.SortDescriptions.Add(new System.ComponentModel.SortDescription() { Direction = System.ComponentModel.ListSortDirection.Ascending, PropertyName = "ParentTask.Start" });

                return src.View;
            }
            return null;


        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }



    }
}
