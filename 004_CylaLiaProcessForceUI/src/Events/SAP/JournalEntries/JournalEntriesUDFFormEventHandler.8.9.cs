/*
 * Handles item events for a form and overrides five form and focus events with empty bodies, so
 * each one does nothing beyond the PostSharp logging its [Log] aspect adds.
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
        /// Because no override calls base, the base class's code for these events does not run, and
        /// only the logged entry and exit remain.
        /// </summary>
        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        [Log]
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        [Log]
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
