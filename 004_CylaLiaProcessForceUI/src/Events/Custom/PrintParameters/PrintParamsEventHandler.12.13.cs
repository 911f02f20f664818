/*
 * Overrides five after-event callbacks of ApplicationItemEvent with empty bodies, so updating,
 * deleting or loading form data, clicking a picker and sorting a grid trigger no custom logic
 * here.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// The PostSharp Log aspect adds entry and exit logging to the class's methods, so calls to
    /// these empty handlers can still be traced.
    /// </summary>
    [Log]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override receives the event by ref but leaves it unchanged.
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
