/*
 * Handles item events for the form type named in the EnableEvent attribute, attaching journal
 * entry UDF form events when an item gains focus and otherwise passing each event to the base
 * handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGotFocusAfter(FormUID, ref itemEvent);
            // A new JournalEntry is built on every after-focus event and is not kept, so
            // AssignEvents runs each time focus arrives.
            var pfUDFforms = new Core.UI.UDFForms.JournalEntry();
            pfUDFforms.AssignEvents(FormUID);
        }

        /// <summary>
        /// This and the remaining overrides only call the base handler.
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

    }
}
