/*
 * Overrides five form lifecycle after-event callbacks of ApplicationItemEvent with empty bodies,
 * so none of these events does any work here.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// None of the overrides calls its base method, so any base behaviour for these events is
    /// replaced by nothing.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// FormUID is ignored and itemEvent, though passed by ref, is left unchanged.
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
