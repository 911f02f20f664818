/*
 * Handles five before-events for a form (print, print data, edit report, choose from list and
 * right click) with empty overrides that leave the by-ref event untouched.
 */
using CylaLia.ProcessForce.UI;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// These overrides do not call base, so any base-class handling of these five events is
        /// skipped.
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
