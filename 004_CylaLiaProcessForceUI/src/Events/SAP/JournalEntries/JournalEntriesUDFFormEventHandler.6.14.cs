/*
 * Overrides the form data update, deactivate and key-down handlers for the form keyed by the
 * EnableEvent attribute, each with an empty body, so none of these five calls the base
 * implementation.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The event arrives by reference, but the empty body leaves it unchanged.
        /// </summary>
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

    }
}
