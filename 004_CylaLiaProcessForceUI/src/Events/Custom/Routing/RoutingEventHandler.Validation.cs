/*
 * Decides whether a dynamic value counts as filled in: strings must be non-empty, ints and doubles
 * non-zero, and values of any other runtime type count as empty.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    partial class RoutingEventHandler : ApplicationItemEvent
    {
        #region Validation

        private static bool IsValueNotEmpty(dynamic value)
        {
            if (value.GetType() == typeof(string))
            {
                return IsStringValueNotEmpty(value);
            }
            else if (value.GetType() == typeof(int) || value.GetType() == typeof(double))
            {
                return IsNumericValueNotEmpty(value);
            }
            // A long, decimal or bool lands here and is reported empty even when set.
            return false;
        }

        private static bool IsNumericValueNotEmpty(dynamic value)
        {
            // The comparison is resolved at runtime, so a double 0.0 is empty while 0.5 is not.
            if (value == 0)
            {
                return false;
            }
            return true;
        }

        private static bool IsStringValueNotEmpty(dynamic value)
        {
            return !string.IsNullOrEmpty(value);
        }
        #endregion
    }
}
