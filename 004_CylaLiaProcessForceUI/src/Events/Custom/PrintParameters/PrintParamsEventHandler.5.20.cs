/*
 * Overrides five before-events (print, print data, edit report, choose-from-list, right-click)
 * with empty bodies, so each returns at once and leaves itemEvent unchanged.
 */
using CylaLia.Core.Aspects;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// These aspects apply to every method in the class, filing diagnostics under the CylaLia.PF
    /// category.
    /// </summary>
    [LogException]
    [ExceptionHandler(DiagnosticsCategory = "CylaLia.PF")]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Though itemEvent is passed by ref, nothing is assigned, so the caller's values stand.
        /// </summary>
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // No-op
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // No-op
        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // No-op
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // No-op
        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // No-op
        }
    }
}
