/*
 * Handles form events switched on by the EnableEvent attribute's identifier. Only the
 * after-data-update event does any work, by passing the form ID to a journal entries controller;
 * the other overrides are left empty.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnFormDataUpdateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Each update creates a new controller, so this handler carries no state from one
            // update to the next.
            var controller = new JournalEntriesUDFFormController();
            controller.OnFormDataUpdateAfter(FormUID);
        }
        public override void OnFormDataUpdateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

        }
        public override void OnFormDeactivateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

        }
        public override void OnFormDeactivateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

        }
        public override void OnFormKeyDownAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

        }
    }
}
