/*
 * Registers, through the EnableEvent attribute, an item-event handler for form "-392" whose five
 * overridden data-update, deactivate and key-down callbacks all have empty bodies.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.SAP;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so the inherited handling does not run
        /// for these five events.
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


        /// <summary>
        /// Only the after-phase of key-down is overridden here; the before-phase keeps the
        /// inherited behavior.
        /// </summary>
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }

}
