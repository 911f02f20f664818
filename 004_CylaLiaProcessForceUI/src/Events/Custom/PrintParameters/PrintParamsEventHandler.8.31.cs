/*
 * Receives the after-stage load, unload, activate, deactivate and close events of a form through
 * ApplicationItemEvent overrides, each with an empty body that takes no action.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using CylaLia.Core.UI.Events;
    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// PostSharp's Log aspect wraps the class's methods in entry and exit logging, so these empty
    /// handlers still leave log traces.
    /// </summary>
    [Log]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {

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
