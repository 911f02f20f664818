/*
 * Handles item events for the form named in EnableEvent by overriding the data-source-load,
 * double-click and edit-report hooks with empty bodies, so these events do nothing in this
 * handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// The Before and After phases are both left empty, so neither phase runs code here.
        /// </summary>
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
