/*
 * Subclasses ApplicationItemEvent and overrides five after-event hooks: form data update, delete
 * and load, picker click and grid sort. Each override only forwards to the base implementation, so
 * the resulting behavior matches the base class.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref straight to base, so any change the base makes to it reaches
        /// the caller unchanged.
        /// </summary>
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
            base.OnGridSortAfter(FormUID, ref itemEvent);
        }
    }
}
