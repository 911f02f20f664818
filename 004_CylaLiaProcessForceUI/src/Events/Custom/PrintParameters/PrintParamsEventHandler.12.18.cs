/*
 * Handles the after-events for a print-parameters form, but each of the five overrides only
 * forwards the form ID and event to the ApplicationItemEvent base, so their behaviour is the base
 * class's.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The PostSharp Log aspect adds logging around this call.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The event goes on by ref, so any change the base makes to it reaches the caller.
            base.OnFormDataUpdateAfter(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataDeleteAfter(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataLoadAfter(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPickerClickedAfter(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGridSortAfter(FormUID, ref itemEvent);
        }
    }
}
