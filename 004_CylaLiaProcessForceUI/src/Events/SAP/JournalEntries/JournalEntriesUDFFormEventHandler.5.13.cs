/*
 * Receives form data add, delete and load events for the class tagged with EnableEvent("-392") and
 * passes each one unchanged to the ApplicationItemEvent base, while PostSharp's Log aspect records
 * every call.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Linq;
using CylaLia.ProcessForce.Linq.LinqToDB;
using CylaLia.ProcessForce.UI.Forms;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override here only forwards FormUID and the same itemEvent by ref, so any change
        /// the base makes to itemEvent reaches the caller.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataAddBefore(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataDeleteAfter(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataDeleteBefore(FormUID, ref itemEvent);
        }


        /// <summary>
        /// Removing a base call would drop that base handling for the event.
        /// </summary>
        [Log]
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataLoadAfter(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataLoadBefore(FormUID, ref itemEvent);
        }
    }

}
