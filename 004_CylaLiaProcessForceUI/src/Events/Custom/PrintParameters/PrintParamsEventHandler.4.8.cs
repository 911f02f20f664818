/*
 * Handles print-parameter form events by overriding five "before" form callbacks of
 * ApplicationItemEvent with empty bodies.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// The wildcard extends PostSharp logging to every type in this namespace, not just this class.
    /// </summary>
    [Log(AttributeTargetTypes = "CylaLia.ProcessForce.UI.Events.Custom.PrintParameters.*")]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so any base behaviour for these events is
        /// skipped.
        /// </summary>
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent) { }
    }
}
