/*
 * Overrides three print callbacks and two right-click callbacks, and each passes its form ID and
 * event straight to the matching base method with no added work.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref, so any change the base method makes to it is seen by the
        /// caller.
        /// </summary>
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Each override calls base, so deleting that call would skip whatever ApplicationItemEvent
        /// does for this event.
        /// </summary>
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataAfter(FormUID, ref itemEvent);
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataBefore(FormUID, ref itemEvent);
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickAfter(FormUID, ref itemEvent);
        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickBefore(FormUID, ref itemEvent);
        }
    }
}
