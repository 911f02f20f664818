/*
 * Handles item events for one form by overriding five ApplicationItemEvent hooks with empty
 * bodies, so each event passes through with only the LogAttribute aspect wrapped around the call.
 */
using PostSharp.Patterns.Diagnostics;
using System.Windows.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core;
using SAPbouiCOM;
using CylaLia.ProcessForce.Logs;
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries {
    /// <summary>
    /// Every override below receives events only from the form UID given here.
    /// </summary>
    [EnableEvent(FormUID:"-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent {
        /// <summary>
        /// The ref itemEvent is left unchanged in each hook, so nothing is altered before or after
        /// the event.
        /// </summary>
        [LogAttribute] public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent) {
        }

        [LogAttribute]
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent) {
        }

        [LogAttribute]
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent) {
        }

        [LogAttribute]
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent) {
        }

        [LogAttribute]
        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent) {
        }

    }
}
