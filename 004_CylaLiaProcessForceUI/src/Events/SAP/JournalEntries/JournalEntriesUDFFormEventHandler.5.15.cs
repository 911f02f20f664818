/*
 * Subscribes to item events keyed by "-392" and overrides the before-add, before- and
 * after-delete, and before- and after-load form data hooks with empty bodies, so none of them runs
 * any logic.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The event is passed by ref, but this override leaves it unchanged.
        /// </summary>
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent) { }
    }
}
