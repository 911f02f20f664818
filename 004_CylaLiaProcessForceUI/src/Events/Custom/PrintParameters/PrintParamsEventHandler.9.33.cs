/*
 * Overrides five after-event callbacks of ApplicationItemEvent with empty bodies, so none of these
 * events runs code here and no base implementation is called for them.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// FormUID and the by-ref itemEvent are left unread and unchanged, here and in each
        /// override below.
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
