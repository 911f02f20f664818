/*
 * Handles form lifecycle events for print parameters by overriding five "after" events (load,
 * unload, activate, deactivate, close), each of which only forwards the form ID and event to the
 * base implementation.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref, so any change the base method makes to it reaches the
        /// caller; the other overrides forward it the same way.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadAfter(FormUID, ref itemEvent);
        }
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormUnLoadAfter(FormUID, ref itemEvent);
        }
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormActivateAfter(FormUID, ref itemEvent);
        }
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDeactivateAfter(FormUID, ref itemEvent);
        }
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormCloseAfter(FormUID, ref itemEvent);
        }
    }
}
