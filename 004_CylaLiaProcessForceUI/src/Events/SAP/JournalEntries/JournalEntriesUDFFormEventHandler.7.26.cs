/*
 * Binds an item-event handler to the form named by the EnableEvent argument and overrides its
 * resize, unload and got-focus callbacks with empty bodies, so those callbacks run no code here.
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
        /// Each override takes the form UID and the event by ref, but none reads or changes either.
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
