/*
 * Extends the shared item event handling for the form tagged by the EnableEvent attribute: each
 * double-click and edit-report override, before and after, first runs the base handler and then
 * writes a debug log line, while the data-source-load-before override does nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using NLog;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The base handler runs first, so its handling of itemEvent happens before the log
            // line; this override passes the ref event through without changing it.
            base.OnDoubleClickAfter(FormUID, ref itemEvent);
            _Logger.Debug("Double Click After Journal Entry UDF");
        }
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDoubleClickBefore(FormUID, ref itemEvent);
            _Logger.Debug("Double Click Before Journal Entry UDF");
        }
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnEditReportAfter(FormUID, ref itemEvent);
            _Logger.Debug("Edit Report Journal Entry UDF");
        }
        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnEditReportBefore(FormUID, ref itemEvent);
            _Logger.Debug("Edit Report Before Journal Entry UDF");
        }
        /// <summary>
        /// The empty body means the base OnDataSourceLoadBefore is not invoked for this form.
        /// </summary>
        public override void OnDataSourceLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

    }
}
