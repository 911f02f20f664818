/*
 * Overrides five before-event item hooks with empty bodies, so these events get no handling here.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp's Log aspect adds tracing to each handler call.
    /// </summary>
    [Log]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so any base-class handling of these
        /// events is skipped.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// No validation check is applied here.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
