/*
 * Subclasses ApplicationItemEvent and overrides five after-event handlers, each of which only
 * passes its form UID and event on to the base implementation, so these events behave as they do
 * in the base class.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Settings.PrintParams;
using CylaLia.ProcessForce.UI.Forms.Settings.PrintParams.Models;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The event is passed on by ref, so any change the base makes to itemEvent reaches the
            // original caller.
            base.OnFormResizeAfter(FormUID, ref itemEvent);
        }
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownAfter(FormUID, ref itemEvent);
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightAfter(FormUID, ref itemEvent);
        }
        /// <summary>
        /// Both print handlers also delegate directly to the base, with no added steps.
        /// </summary>
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintAfter(FormUID, ref itemEvent);
        }
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataAfter(FormUID, ref itemEvent);
        }
    }
}
