/*
 * Declares a form item-event handler class, marked with EnableEvent("-392"), that overrides five
 * ApplicationItemEvent callbacks with empty bodies, so none of these form events does any work in
 * this class.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.CommonModules.UI;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// The itemEvent passed by ref is never changed here or in the other four overrides.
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
