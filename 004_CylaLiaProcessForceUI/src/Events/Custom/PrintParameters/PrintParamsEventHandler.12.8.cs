/*
 * Overrides five after-event callbacks of the base item-event class, and each one hands the form
 * ID and event, by reference, unchanged to the base implementation.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp's Log aspect adds entry and exit logging around this class's methods.
    /// </summary>
    [Log]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateAfter(FormUID, ref itemEvent);
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataDeleteAfter(FormUID, ref itemEvent);
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataLoadAfter(FormUID, ref itemEvent);
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPickerClickedAfter(FormUID, ref itemEvent);
        }

        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Passing by ref lets changes the base makes to the event reach the caller.
            base.OnGridSortAfter(FormUID, ref itemEvent);
        }
    }
}
