/*
 * Overrides the got-focus, grid-sort and item-pressed hooks of the item-event base class with
 * empty bodies, so these events get no extra handling in this part of the handler, and adds a
 * lenient string-to-integer helper.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    partial class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each empty override receives the event by reference but leaves it unchanged.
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
       
        private int ConvertStringToInt(string draftKey)
        {
            // The TryParse result is ignored, so null, empty, non-numeric text or a value past
            // Int32 range such as "3000000000" all return 0, which callers cannot tell apart from
            // a real "0".
            int.TryParse(draftKey, out int result);
            return result;
        }
    }

}
