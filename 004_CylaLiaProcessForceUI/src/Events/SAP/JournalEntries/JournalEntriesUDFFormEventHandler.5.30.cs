/*
 * Handles form-data events for the form that the EnableEvent attribute names, overriding the
 * add-before, delete and load hooks with empty bodies so that none of those events runs any code
 * here.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler
        : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// No override calls the base method, so whatever the base class does for these five events
        /// is replaced by doing nothing.
        /// </summary>
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
