/*
 * Receives form-data add, delete and load events through ApplicationItemEvent overrides, for the
 * forms the EnableEvent attribute ties this handler to. Each override only calls the base method
 * with the same arguments, so behaviour matches ApplicationItemEvent.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler:ApplicationItemEvent
    {
        /// <summary>
        /// Passing itemEvent by ref lets any change the base makes to it reach the caller.
        /// </summary>
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataAddBefore(FormUID, ref itemEvent);
        }
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataDeleteAfter(FormUID, ref itemEvent);
        }
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataDeleteBefore(FormUID, ref itemEvent);
        }
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataLoadAfter(FormUID, ref itemEvent);
        }
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataLoadBefore(FormUID, ref itemEvent);
        }
    }
}
