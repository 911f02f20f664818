/*
 * Marks a handler, through an EnableEvent attribute given "-392", for application item events. Its
 * before and after overrides for got-focus, item-press and grid-sort all have empty bodies, so
 * they take no action.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref, so an override could change the caller's copy; each body
        /// here leaves it untouched.
        /// </summary>
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
