/*
 * Ties the class to the identifier "-392" through its attribute and overrides five item-event
 * callbacks (data-source load before, double-click and edit-report before and after), each with an
 * empty body.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Each override leaves the ref event argument unchanged, so incoming events pass through
        /// with no effect.
        /// </summary>
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
            
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
           
        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
