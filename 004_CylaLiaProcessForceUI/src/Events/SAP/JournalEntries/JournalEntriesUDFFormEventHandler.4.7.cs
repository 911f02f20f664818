/*
 * Hooks a handler to the form type named in the EnableEvent attribute and overrides five form-data
 * hooks of ApplicationItemEvent, each with an empty body, so none of these overrides runs any
 * code.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")] // Journal_Entries type
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Though itemEvent is passed by ref, these empty bodies never change it.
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
