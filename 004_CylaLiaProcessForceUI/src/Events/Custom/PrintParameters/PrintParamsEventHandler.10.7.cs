/*
 * Overrides five after-event handlers of the item event base with empty bodies, so the base
 * versions never run for this class.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override ignores FormUID and the by-reference event.
        /// </summary>
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent) { }

    }
}
