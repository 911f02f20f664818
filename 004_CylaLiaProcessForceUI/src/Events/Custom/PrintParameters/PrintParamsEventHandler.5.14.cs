/*
 * Overrides five before-event callbacks of the shared item-event base, for print, print data, edit
 * report, choose-from-list and right-click, all with empty bodies.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Services;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// No override calls base, so the base implementations of these callbacks do not run for this
    /// handler.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref but never assigned or changed here.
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
