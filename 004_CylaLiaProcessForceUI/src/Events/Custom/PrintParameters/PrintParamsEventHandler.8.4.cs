/*
 * Overrides five form callbacks inherited from ApplicationItemEvent, each with an empty body, so
 * loading, unloading, activating, deactivating or closing the form runs no code in this class.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Keys;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override takes itemEvent by ref but leaves it unchanged.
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
