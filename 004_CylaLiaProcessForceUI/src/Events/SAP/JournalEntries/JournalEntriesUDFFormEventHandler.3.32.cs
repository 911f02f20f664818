/*
 * Declares an item-event handler for form type -392 whose five overridden callbacks, for
 * data-source load, double-click and edit-report events, all have empty bodies, so none of them
 * adds behaviour for that form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The attribute ties this handler to form type -392; callbacks not overridden here keep the
    /// ApplicationItemEvent behaviour.
    /// </summary>
    [EnableEvent("-392")] //JournalEntry
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override below returns at once without reading or changing itemEvent.
        /// </summary>
        public override void OnDataSourceLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnEditReportAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnEditReportBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
