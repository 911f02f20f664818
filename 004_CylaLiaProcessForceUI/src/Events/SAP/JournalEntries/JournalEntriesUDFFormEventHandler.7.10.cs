/*
 * Attaches an item-event handler to the form type named in the attribute. Each of its five
 * overrides only calls the base method, so its behaviour is exactly that of ApplicationItemEvent.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed on by reference, so any change the base makes to it reaches the
            // caller.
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
            // The before-handlers also only forward, so whether the action goes ahead is left to
            // the base class.
            base.OnItemPressedBefore(FormUID, ref itemEvent);
        }
    }
}
