/*
 * Ties this handler to item events for the form keyed "-392" and overrides five data-source,
 * double-click and edit-report hooks with empty bodies, so a call to any of them does nothing
 * beyond the PostSharp logging on it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// AttributeExclude = false keeps the PostSharp Log aspect applied, so entry and exit of
        /// each empty override below are still traced.
        /// </summary>
        [Log(AttributeExclude = false)]
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log(AttributeExclude = false)]
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log(AttributeExclude = false)]
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log(AttributeExclude = false)]
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log(AttributeExclude = false)]
        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
