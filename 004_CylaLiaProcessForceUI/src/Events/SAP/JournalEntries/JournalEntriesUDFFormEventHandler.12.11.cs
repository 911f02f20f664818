/*
 * Handles item events for the identifier in the EnableEvent attribute by overriding five menu,
 * picker and print callbacks, each with an empty body that never calls the base method.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {   
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// itemEvent is passed by ref, so anything added here that changes it is seen by the
        /// caller.
        /// </summary>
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
