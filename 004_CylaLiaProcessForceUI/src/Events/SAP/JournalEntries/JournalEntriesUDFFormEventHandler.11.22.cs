/*
 * Handles matrix item events for the form type named in EnableEvent by overriding five handlers
 * with empty bodies, so each event runs only the logging that PostSharp's Log aspect adds.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so any handling that ApplicationItemEvent
        /// gives these events is replaced.
        /// </summary>
        [Log]
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [Log]
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [Log]
        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [Log]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
