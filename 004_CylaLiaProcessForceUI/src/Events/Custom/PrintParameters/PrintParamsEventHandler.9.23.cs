/*
 * Subclasses ApplicationItemEvent and overrides five after-event handlers (resize, key down, menu
 * highlight, print, print data) with empty bodies, so these events do nothing once they reach this
 * class.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using CylaLia.Core.UI.Events;
    using Interfaces = CylaLia.Core.UI.Events.Interfaces;

    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// No override reads FormUID or modifies the ref itemEvent, so the caller's event object is
        /// left as it was.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
