/*
 * Declares an item-event handler class marked with EnableEvent("-392") that overrides the resize,
 * unload and got-focus callbacks of ApplicationItemEvent with empty bodies, so none of those
 * events runs code here.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override takes the form UID and the event by reference but neither reads nor
        /// changes them.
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
