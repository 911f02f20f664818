/*
 * Handles form-data events for the form marked by the attribute below, through five
 * ApplicationItemEvent overrides that currently do nothing when called.
 */
using CylaLia.ProcessForce.UI.Filters;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so for add, load and delete events they
        /// replace any base behaviour with no action and leave itemEvent unchanged.
        /// </summary>
        public override void OnFormDataAddBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
