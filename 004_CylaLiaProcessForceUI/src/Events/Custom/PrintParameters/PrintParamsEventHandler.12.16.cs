/*
 * Subclasses the item-event base and overrides five after-event callbacks with empty bodies, so
 * each of these events returns here without doing work.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// No override calls the base implementation, so any base handling of these events is
        /// skipped.
        /// </summary>
        public override void OnFormDataUpdateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnPickerClickedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Like the others, this leaves itemEvent unchanged despite the ref parameter.
        /// </summary>
        public override void OnGridSortAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
