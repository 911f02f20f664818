/*
 * An item-event handler marked with EnableEvent for "-392", whose got-focus, grid-sort and
 * item-pressed overrides each only forward to ApplicationItemEvent, so its behaviour matches the
 * base class.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The attribute argument is a string and is kept exactly as written.
    /// </summary>
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Because itemEvent is passed by ref, any change the base makes to it reaches the caller.
        /// </summary>
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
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
            base.OnItemPressedBefore(FormUID, ref itemEvent);                      
        }
    }
}
