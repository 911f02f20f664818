/*
 * Overrides the data-source-load, double-click and edit-report item events, before and after, for
 * this partial handler class, leaving each body empty.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    internal partial class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base implementation, so the base class's own handling
        /// of these events is replaced by doing nothing.
        /// </summary>
        public override void OnDataSourceLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// The same applies to both double-click hooks.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// The same applies to both edit-report hooks.
        /// </summary>
        public override void OnEditReportAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnEditReportBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
