/*
 * Declares an item-event handler bound through EnableEvent to "-392". Its focus, grid-sort and
 * item-press overrides have empty bodies and don't call the base implementations.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]

    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override takes itemEvent by ref, so code added here could replace the event object
        /// the caller holds.
        /// </summary>
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }



    }
}
