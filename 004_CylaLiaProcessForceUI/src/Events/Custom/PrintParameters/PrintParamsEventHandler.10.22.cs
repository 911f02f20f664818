/*
 * Overrides five after-event handlers of ApplicationItemEvent with empty bodies, so resize,
 * key-down, menu-highlight, print and print-data events do nothing in this handler.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Neither print override calls the base method, so any base handling for these events is
        /// skipped.
        /// </summary>
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
