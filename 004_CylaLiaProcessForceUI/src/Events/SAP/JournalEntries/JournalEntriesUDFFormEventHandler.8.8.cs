/*
 * Handles item events for the form type given in EnableEvent, overriding resize, unload and
 * got-focus callbacks with empty bodies, so these events do no work in this class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    [Log]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent) { }


        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent) { }
        /// <summary>
        /// Got-focus has only its after hook overridden here; resize and unload have both before
        /// and after hooks.
        /// </summary>
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent) { }
    }
}
