/*
 * Overrides five "before" form callbacks inherited from ApplicationItemEvent, and each one returns
 * at once without reading or changing the event it is given.
 */
using CylaLia.Core.UI.Events;
using NLog;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref but never assigned, so the caller gets back exactly the value
        /// it passed in.
        /// </summary>
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }

        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }
    }
}
