/*
 * Overrides five form after-event handlers inherited from ApplicationItemEvent with empty bodies,
 * so load, unload, activate, deactivate and close events reaching this class do nothing.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler :  ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides reads FormUID or writes through the ref itemEvent.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
