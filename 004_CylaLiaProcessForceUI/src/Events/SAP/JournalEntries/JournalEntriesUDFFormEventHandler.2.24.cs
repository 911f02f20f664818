/*
 * Handles item events for the form identified by "-392"; each override here has an empty body and
 * never calls the base implementation, so any inherited behaviour for these drag, combo-select and
 * data-source-load events is replaced with no action.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {

        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        /// <summary>
        /// Like the after-event handler above it, this before-event handler leaves the event
        /// untouched.
        /// </summary>
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
