/*
 * Subclasses ApplicationItemEvent under the EnableEvent attribute, overriding five item-event
 * hooks that each hand the form UID and event straight to the base, so behaviour stays the base
 * class's.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Each override passes itemEvent by ref, so any change the base makes to it reaches the
        /// caller.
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
        /// The data-source load hook has only an After override; the Before hook is inherited
        /// unchanged.
        /// </summary>
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDataSourceLoadAfter(FormUID, ref itemEvent);
        }
    }
}
