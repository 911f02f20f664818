/*
 * Declares an item-event handler marked with EnableEvent("-392") whose five overridden callbacks
 * all have empty bodies, so focus, grid sort and item press events reaching it run none of its own
 * code.
 */
using CylaLia.ProcessForce.UI.Events.Base.JournalEntries;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Each override takes the form UID and the event by reference; none reads or changes
        /// either.
        /// </summary>
        public override void OnGotFocusBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
        public override void OnGridSortAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
        public override void OnGridSortBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

        }
    }
}
