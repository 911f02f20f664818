/*
 * Defines an attached property that lets any WPF element carry one arbitrary object, with the
 * static getter and setter that XAML uses to read and write it.
 */
using System.Windows;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    static class AttObjectHelper
    {
        public static readonly DependencyProperty HoldedObjectProperty = DependencyProperty.RegisterAttached("HoldedObject", typeof(object), typeof(AttObjectHelper), new UIPropertyMetadata(null));

        public static object GetHoldedObject(DependencyObject obj)
        {
            return obj.GetValue(HoldedObjectProperty);
        }

        public static void SetHoldedObject(DependencyObject obj, object value)
        {
            obj.SetValue(HoldedObjectProperty, value);
        }
    }
}
