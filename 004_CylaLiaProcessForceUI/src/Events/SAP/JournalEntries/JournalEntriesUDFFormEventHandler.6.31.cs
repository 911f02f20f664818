/*
 * Subscribes an ApplicationItemEvent subclass through its EnableEvent attribute and overrides five
 * form callbacks, each with an empty body, so none of them acts on the event.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref, so an override could replace the caller's event object;
        /// these bodies leave it unchanged.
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
