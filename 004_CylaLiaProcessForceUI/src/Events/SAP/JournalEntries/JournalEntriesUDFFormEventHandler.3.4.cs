/*
 * Registers an item-event handler through the EnableEvent attribute with the key "-392". It
 * overrides five ApplicationItemEvent hooks for data-source load, double-click and edit-report,
 * each with an empty body, so none of them acts on the event.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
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
