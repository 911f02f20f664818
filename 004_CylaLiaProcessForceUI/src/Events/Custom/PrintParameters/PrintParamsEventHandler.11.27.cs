/*
 * Overrides five after-event callbacks of ApplicationItemEvent with empty bodies, so none of them
 * runs any code or calls the base implementation.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The itemEvent argument is passed by ref but is never read or reassigned.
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
