/*
 * Derives from ApplicationItemEvent and overrides five "before" callbacks (print, print data,
 * report edit, choose-from-list, right click) with empty bodies, so each runs no code of its own.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The body is empty, so the ref itemEvent passes back unchanged.
        /// </summary>
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
