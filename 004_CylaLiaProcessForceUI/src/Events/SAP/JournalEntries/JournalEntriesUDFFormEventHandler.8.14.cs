/*
 * Overrides five form-resize, form-unload and got-focus callbacks of ApplicationItemEvent with
 * empty bodies, so this handler does nothing when those events arrive.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override receives the event by ref but leaves it untouched, so the caller gets it
        /// back unchanged.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
