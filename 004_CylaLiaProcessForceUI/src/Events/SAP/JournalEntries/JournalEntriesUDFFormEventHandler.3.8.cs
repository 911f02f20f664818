/*
 * Handles item events for the form tied to "-392" by overriding five ApplicationItemEvent hooks
 * with empty bodies that never call the base, so apart from PostSharp logging they do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The Log aspect traces each call; itemEvent is passed by ref but left unchanged.
        /// </summary>
        [Log]
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
