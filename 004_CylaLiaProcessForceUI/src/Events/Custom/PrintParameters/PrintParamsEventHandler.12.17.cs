/*
 * Overrides five after-event callbacks of ApplicationItemEvent with empty bodies, so data update,
 * delete, load, picker click and grid sort events run no code in this handler.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler:ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so the base class's version never runs
        /// for this handler.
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
