/*
 * Handles item events for the print parameters form by overriding five after-event callbacks of
 * ApplicationItemEvent with empty bodies, so none of these events does any work here.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls base, so any logic in the base versions does not run for
        /// this handler.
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
