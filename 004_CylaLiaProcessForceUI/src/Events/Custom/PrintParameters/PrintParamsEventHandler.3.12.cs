/*
 * Overrides five before-stage form events of ApplicationItemEvent with empty bodies, so this
 * handler runs no code for them.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using global::CylaLia.Core.UI.Events;

    /// <summary>
    /// No override calls the base implementation, so any base behaviour for these five events is
    /// skipped.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
