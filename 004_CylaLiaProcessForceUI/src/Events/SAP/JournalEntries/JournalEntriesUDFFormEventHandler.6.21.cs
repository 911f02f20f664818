/*
 * Handles form events for the form type registered as "-392" by overriding five data-update,
 * deactivate and key-down callbacks of ApplicationItemEvent, each of which returns without acting
 * on the event.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// AttributeExclude keeps the PostSharp Log aspect off this method; each override below
        /// carries the same pair of attributes.
        /// </summary>
        [Log(AttributeExclude = true)]
        [Extreme]
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Returning leaves itemEvent unchanged, so the reference passed in goes back to the
            // caller as is.
            return;
        }

        [Log(AttributeExclude = true)]
        [Extreme]
        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }

        [Log(AttributeExclude = true)]
        [Extreme]
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }

        [Log(AttributeExclude = true)]
        [Extreme]
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }

        [Log(AttributeExclude = true)]
        [Extreme]
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }
    }
}
