/*
 * Lets converters detect DependencyProperty.UnsetValue, which WPF passes when a bound value cannot
 * be obtained. null counts as set, and an empty array passes AreValuesSet.
 */
using System.Windows;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    static class ConverterHelper
    {
        public static bool AreValuesSet(object[] values)
        {
            foreach (var item in values)
            {
                if (item == DependencyProperty.UnsetValue)
                    return false;
            }

            return true;

        }
        public static bool IsValueSet(object value)
        {
            if (value == DependencyProperty.UnsetValue)
                return false;

            return true;

        }
    }
}
