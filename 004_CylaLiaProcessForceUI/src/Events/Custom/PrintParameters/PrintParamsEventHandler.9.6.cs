/*
 * Handles five form lifecycle after-events, load, unload, activate, deactivate and close, by
 * calling NotifyOpenForms from each.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each handler ignores FormUID and itemEvent, so the call is the same whichever form
        /// raised the event.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent) => NotifyOpenForms();

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent) => NotifyOpenForms();

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent) => NotifyOpenForms();

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent) => NotifyOpenForms();

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent) => NotifyOpenForms();
    }
}
