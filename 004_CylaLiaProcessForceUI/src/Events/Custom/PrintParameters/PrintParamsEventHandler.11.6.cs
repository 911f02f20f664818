/*
 * Subscribes a print-parameters handler to the application's item events, overriding five
 * after-event callbacks with empty bodies so none of them acts here.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// None of the overrides calls the base method, so for these events this handler adds no work
    /// of its own.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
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
