/*
 * Overrides five form item events that fire before print, print data, report editing,
 * choose-from-list and right-click with empty bodies, so none runs the base implementation or adds
 * behaviour.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [ExcludeFromStackTrace]
    [ExceptionLog]
    [ExecutionTimeThreshold]
    [ExtremeLogging]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each handler leaves the by-ref itemEvent untouched, so the caller gets the event back as
        /// it arrived.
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
