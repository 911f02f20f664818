/*
 * Overrides five before-phase item-event hooks of ApplicationItemEvent, each passing the form UID
 * and event straight to the base implementation. Behaviour stays the base class's; each override
 * only adds the Extreme attribute.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// RecordArguments = true has the attribute take in FormUID and itemEvent, with the same
        /// setting on every override below.
        /// </summary>
        [Extreme(RecordLog.Both, RecordArguments = true)]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed by ref, so any change the base makes reaches the caller.
            base.OnClickBefore(FormUID, ref itemEvent);
        }

        [Extreme(RecordLog.Both, RecordArguments = true)]
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDoubleClickBefore(FormUID, ref itemEvent);
        }

        [Extreme(RecordLog.Both, RecordArguments = true)]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);
        }

        [Extreme(RecordLog.Both, RecordArguments = true)]
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixCollapsePressedBefore(FormUID, ref itemEvent);
        }

        [Extreme(RecordLog.Both, RecordArguments = true)]
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Forwarding leaves validation entirely to the base class.
            base.OnValidateBefore(FormUID, ref itemEvent);
        }
    }
}
