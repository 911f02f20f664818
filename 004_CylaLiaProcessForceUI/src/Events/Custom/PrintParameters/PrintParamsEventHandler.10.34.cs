/*
 * Handles five form after-events (resize, key-down, menu highlight, print and print data) by
 * overriding ApplicationItemEvent members, where each override only delegates to the base class
 * and PostSharp's Log aspect records each call.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The event is passed on by ref, so anything the base assigns to itemEvent reaches the
            // caller.
            base.OnFormResizeAfter(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownAfter(FormUID, ref itemEvent);
        }
        [Log]
        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightAfter(FormUID, ref itemEvent);
        }
        [Log]
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintAfter(FormUID, ref itemEvent);
        }
        [Log]
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataAfter(FormUID, ref itemEvent);
        }
    }
}
