/*
 * Forwards item events for the form id in EnableEvent to JournalEntryManager, which keeps the
 * state between calls, so these handlers add no logic of their own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Controls;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            JournalEntryManager.SetSelectedValues();           
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            JournalEntryManager.SetSelectedValues();
        }

        /// <summary>
        /// This is the only handler that passes the form id and event data to the manager; every
        /// other handler calls SetSelectedValues with no arguments.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            JournalEntryManager.SetValuesFromDoubleClick(FormUID, itemEvent);
        }

        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
           JournalEntryManager.SetSelectedValues();
        }

        /// <summary>
        /// The same call runs both before and after an edit report.
        /// </summary>
        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
            JournalEntryManager.SetSelectedValues();
        }
    }
}
