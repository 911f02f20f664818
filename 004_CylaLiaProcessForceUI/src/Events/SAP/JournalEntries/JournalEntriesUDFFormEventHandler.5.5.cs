/*
 * Registers, through the EnableEvent attribute with the value -392, a subclass of
 * ApplicationItemEvent whose five form-data overrides all have empty bodies, so these events run
 * no code here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;


namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Both Before hooks take the event by ref, but these bodies leave it as they receive it.
        /// </summary>
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent) {  }
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
