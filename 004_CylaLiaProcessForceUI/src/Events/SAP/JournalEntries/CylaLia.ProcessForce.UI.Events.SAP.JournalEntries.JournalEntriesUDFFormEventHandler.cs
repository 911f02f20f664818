/*
 * Handles drag, combo-select and data-source-load item events for the ID given to EnableEvent;
 * each override only forwards to the ApplicationItemEvent base, so behaviour stays the base
 * class's.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Because itemEvent is passed by ref, any change the base call makes to it is visible to
        /// code added after that call.
        /// </summary>
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDragBefore(FormUID, ref itemEvent);
        }

        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDragAfter(FormUID, ref itemEvent);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectAfter(FormUID, ref itemEvent);
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectBefore(FormUID, ref itemEvent);
        }

        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDataSourceLoadAfter(FormUID, ref itemEvent);
        }
    }
}
