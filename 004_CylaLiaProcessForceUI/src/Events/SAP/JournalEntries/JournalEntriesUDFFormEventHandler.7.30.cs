/*
 * Binds a handler class through EnableEvent("-392"); its key-down, form-load and menu-highlight
 * overrides all have empty bodies, so they run no code.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override takes the form ID and the event by reference, but none reads or changes
        /// them.
        /// </summary>
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent) { }
    }
}
