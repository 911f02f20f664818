/*
 * Handles form-data add, delete and load events for the form given to EnableEvent; each override
 * only forwards the event to the ApplicationItemEvent base, so any behaviour comes from there.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.PPForms;
using CylaLia.ProcessForce.BusinessLogic.Wrappers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref, so changes the base method makes to it reach the caller.
        /// </summary>
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataAddBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Delete is handled before and after; both only forward.
        /// </summary>
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataDeleteAfter(FormUID, ref itemEvent);
        }

        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataDeleteBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Load is likewise forwarded unchanged in both phases.
        /// </summary>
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
