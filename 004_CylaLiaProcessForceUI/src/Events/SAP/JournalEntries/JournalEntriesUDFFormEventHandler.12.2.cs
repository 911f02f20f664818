/*
 * Marks this handler with the EnableEvent attribute and overrides five menu, picker and print
 * callbacks from ApplicationItemEvent with empty bodies, so each of those callbacks does nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override has an empty body, so it replaces the inherited method. Logic added here
        /// runs for that event.
        /// </summary>
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
