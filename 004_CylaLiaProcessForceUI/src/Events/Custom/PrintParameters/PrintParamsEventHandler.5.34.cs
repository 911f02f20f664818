/*
 * Subclasses the shared item-event base and overrides five before-event hooks (print, print data,
 * edit report, choose-from-list, right-click) with empty bodies, so each returns without using
 * FormUID or changing itemEvent.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Since itemEvent is never assigned, the caller gets back the same values it passed in.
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
