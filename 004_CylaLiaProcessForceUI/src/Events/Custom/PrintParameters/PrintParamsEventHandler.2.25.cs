/*
 * Overrides five before-event handlers of ApplicationItemEvent, each of which only forwards the
 * form ID and event to the base implementation, so these events behave as they do in the base
 * class while every override carries the extreme attribute.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        [extreme] public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The event is passed on by ref, so any change the base makes to it reaches the
            // caller.
            base.OnClickBefore(FormUID, ref itemEvent);
        }

        [extreme] public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDoubleClickBefore(FormUID, ref itemEvent);
        }

        [extreme]

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);
        }

        [extreme]

        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixCollapsePressedBefore(FormUID, ref itemEvent);
        }

        [extreme]
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Validation likewise is left entirely to the base.
            base.OnValidateBefore(FormUID, ref itemEvent);
        }
    }
}
