/*
 * Hooks into the item events of a form: the got-focus, grid-sort and item-pressed before-events
 * pass straight to the base class.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGotFocusBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// The body is empty and does not call the base, so nothing runs after a grid sort.
        /// </summary>
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGridSortBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// The body is empty and does not call the base, so nothing runs after an item press.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnItemPressedBefore(FormUID, ref itemEvent);
        }
    }

}
