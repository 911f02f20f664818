/*
 * Handles form data events for the event source tagged "-392" by the EnableEvent attribute. Each
 * of the five add, delete and load overrides has an empty body, so PostSharp's Log aspect only
 * records the calls.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.CostAccounting;
using CylaLia.ProcessForce.Database;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The event passes by ref but is never reassigned, so the event flows on unchanged.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
