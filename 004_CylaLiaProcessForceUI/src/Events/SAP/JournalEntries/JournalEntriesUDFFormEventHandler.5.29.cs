/*
 * Declares a handler, tagged with the event key "-392", that overrides five form events with empty
 * bodies, so none of those events runs any code here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// None of the overrides below calls base, so the ApplicationItemEvent implementations of these
    /// five events are skipped.
    /// </summary>
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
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
