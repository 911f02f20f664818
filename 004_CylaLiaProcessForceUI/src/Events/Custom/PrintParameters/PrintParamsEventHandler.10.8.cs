/*
 * Sends five after-the-fact events of the print-parameters form to their own handler classes. Each
 * override builds a new handler object from the form ID and the event, then calls its Handle
 * method, so no state is kept between events.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The PostSharp Log aspect on each override traces the method's entry and exit around the
        /// handler call.
        /// </summary>
        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            new PrintParamsFormResizeAfter(FormUID, ref itemEvent).Handle();
        }

        [Log]
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            new PrintParamsFormKeyDownAfter(FormUID, ref itemEvent).Handle();
        }
        [Log]
        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            new PrintParamsFormMenuHighLightAfter(FormUID, ref itemEvent).Handle();
        }

        [Log]
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            new PrintParamsPrintAfter(FormUID, ref itemEvent).Handle();
        }

        [Log]
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            new PrintParamsPrintDataAfter(FormUID, ref itemEvent).Handle();
        }
    }
}
