/*
 * Overrides five after-event form callbacks of ApplicationItemEvent with empty bodies, so load,
 * unload, activate, deactivate and close events that reach this handler do nothing here and skip
 * the base implementations.
 */
using CylaLia.Core.UI.Events;
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// An empty override still replaces the base method, so behaviour for one event belongs in
        /// its own override here.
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
