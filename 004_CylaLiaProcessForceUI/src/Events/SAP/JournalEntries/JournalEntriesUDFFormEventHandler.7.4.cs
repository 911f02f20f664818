/*
 * Marks a handler class with the EnableEvent attribute and the string "-392", and overrides five
 * ApplicationItemEvent callbacks with bodies that take no action.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Each override here ignores FormUID and leaves the ref itemEvent unchanged, so the caller
        /// gets back the event exactly as it passed it in.
        /// </summary>
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
