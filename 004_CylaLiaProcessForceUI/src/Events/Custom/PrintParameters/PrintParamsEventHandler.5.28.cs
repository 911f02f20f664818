/*
 * Overrides five "before" callbacks of an item event base class (print, print data, edit report,
 * choose-from-list, right-click), each with an empty body, so none of them does any work here.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// These overrides do not call base, so any base-class handling of these events is not run.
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
