/*
 * Overrides five before-stage item event handlers with empty bodies, so none of them runs the base
 * class implementation or reassigns the ref event, while PostSharp's Log aspect still records each
 * call.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.ProcessForce.Database;

using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters {
    class PrintParamsEventHandler : ApplicationItemEvent {
        /// <summary>
        /// Logging is the only observable effect of these handlers.
        /// </summary>
        [Log()]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent) {
        }

        [Log()]
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent) {
        }

        [Log()]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent) {
        }

        [Log()]
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent) {
        }

        [Log()]
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent) {
        }

    }
}
