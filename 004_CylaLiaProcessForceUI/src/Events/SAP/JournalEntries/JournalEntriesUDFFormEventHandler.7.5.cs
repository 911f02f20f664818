/*
 * Declares a handler, tied by the EnableEvent attribute to the value "-392", that overrides five
 * ApplicationItemEvent callbacks (key-down, load before and after, menu-highlight before and
 * after), each with an empty body.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries {
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent {

        /// <summary>
        /// Each override takes the item event by ref, so code added to any of these bodies could
        /// replace the event value that the caller then sees.
        /// </summary>
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent) {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent) {
        }
        
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent) {
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent) {
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent) {
        }
    }
}
