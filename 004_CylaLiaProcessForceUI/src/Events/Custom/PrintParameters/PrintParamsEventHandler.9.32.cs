/*
 * Overrides the after-phase form load, unload, activate, deactivate and close handlers of
 * ApplicationItemEvent with empty bodies, so these five events run no code here.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using Core.UI.Events;

    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base implementation, so whatever the base class does
        /// for these events is skipped for this handler.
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
