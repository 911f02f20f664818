/*
 * Handles item events registered under "-392" by the EnableEvent attribute; each of the five
 * overrides only forwards FormUID and itemEvent to the ApplicationItemEvent base, so behaviour
 * matches the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed by ref, so any change the base makes to it reaches the caller.
            base.OnGotFocusBefore(FormUID, ref itemEvent);
        }

        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGridSortAfter(FormUID, ref itemEvent);
        }

        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGridSortBefore(FormUID, ref itemEvent);
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnItemPressedAfter(FormUID, ref itemEvent);
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Code placed before this base call would see itemEvent before the base handles it.
            base.OnItemPressedBefore(FormUID, ref itemEvent);
        }
    }
}
