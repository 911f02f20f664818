/*
 * Overrides five after-event hooks of the base item event class: form resize, key down, menu
 * highlight, print and print data. Each override only forwards the form UID and the event to the
 * base implementation, so the observable behaviour equals the base class apart from the attribute
 * on each method.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        [Extreeme]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The event goes on by reference, so any change the base makes to it reaches the
            // caller, just as in the other four overrides.
            base.OnFormResizeAfter(FormUID, ref itemEvent);
        }

        [Extreeme]
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownAfter(FormUID, ref itemEvent);
        }

        [Extreeme]
        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightAfter(FormUID, ref itemEvent);
        }

        [Extreeme]
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintAfter(FormUID, ref itemEvent);
        }

        [Extreeme]
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataAfter(FormUID, ref itemEvent);
        }
    }
}
