/*
 * Overrides five after-event callbacks of ApplicationItemEvent with empty bodies, so these events
 * do nothing in this class.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using CylaLia.Core.UI.Events;
    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// PostSharp's Log aspect wraps these methods with tracing, so even the empty handlers can
    /// still produce log output.
    /// </summary>
    [Log]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The base implementation is not called, so any handling it has for this event does not
        /// run.
        /// </summary>
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

    }
}
