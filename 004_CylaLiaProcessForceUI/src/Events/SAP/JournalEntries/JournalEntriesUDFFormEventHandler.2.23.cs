/*
 * Receives item events for the form selected by the EnableEvent attribute; each override here only
 * forwards the form ID and event to the base class, so behavior stays inherited.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : global::CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed on by ref, so any change the base makes to it reaches the caller.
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

        /// <summary>
        /// Only the after stage of the data source load is overridden.
        /// </summary>
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDataSourceLoadAfter(FormUID, ref itemEvent);
        }
    }
}
