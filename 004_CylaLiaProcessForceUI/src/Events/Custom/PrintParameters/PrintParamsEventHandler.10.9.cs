/*
 * Overrides five after-event hooks of ApplicationItemEvent with bodies that return at once, so
 * form data updates, deletes and loads, picker clicks and grid sorts trigger no action in this
 * handler.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using CylaLia.Core.UI.Events;
    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// PostSharp's Log aspect adds logging around these methods, so calls to the empty hooks still
    /// leave log entries.
    /// </summary>
    [Log]
    class PrintParamsEventHandler:ApplicationItemEvent
    {
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            return ;
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            return ;
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            return ;
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            return ;
        }

        /// <summary>
        /// Returns without reading or changing itemEvent, even though it is passed by ref.
        /// </summary>
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent) {
            return;
        }
    }
}
