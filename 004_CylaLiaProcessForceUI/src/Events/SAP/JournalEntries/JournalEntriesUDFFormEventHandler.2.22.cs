/*
 * Handles item events for the form identified by the EnableEvent argument. It overrides five
 * ApplicationItemEvent handlers for drag, combo selection and data-source load, covering before
 * and after. Each override only calls the base handler with the same form ID and event, so
 * behaviour matches the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Because itemEvent is passed by ref, any change the base makes to it reaches the
            // caller.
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
