/*
 * Treats non-empty strings and nonzero int or double values as filled; anything else counts as
 * empty.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    [EnableEvent("DORBEFEN_ManufacOrd")]
    partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        bool IsValueNotEmpty(object value)
        {
            // Exact type match: long or decimal return false, and null throws here.
            var t = value.GetType();
            if (t == typeof(string))
                return IsStringValueNotEmpty(value);
            if (t == typeof(int) || t == typeof(double))
                return IsNumericValueNotEmpty(value);
            return false;
        }



        bool IsNumericValueNotEmpty(object value)
        {
            // dynamic compares the boxed int or double with 0 at runtime.
            if ((dynamic)value == 0) return false;
            return true;
        }

        bool IsStringValueNotEmpty(object value)
        {
            return !string.IsNullOrEmpty((string)value);
        }
    }
}
