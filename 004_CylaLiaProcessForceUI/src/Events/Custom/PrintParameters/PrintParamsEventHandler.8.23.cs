/*
 * Overrides five after-event callbacks of ApplicationItemEvent so each call is traced by
 * PostSharp's [Log] aspect, then passes the event unchanged straight to the base implementation.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Forwarding keeps the base behaviour; dropping this call would skip whatever
            // ApplicationItemEvent does here.
            base.OnMatrixLinkPressedAfter(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixCollapsePressedAfter(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnValidateAfter(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadAfter(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed by ref, so any change the base makes reaches the caller.
            base.OnDataSourceLoadAfter(FormUID, ref itemEvent);
        }
    }
}
