/*
 * Declares an item-event handler, marked with EnableEvent and the value "-392", whose resize,
 * unload and got-focus overrides all have empty bodies, so each of these events returns without
 * action.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Commands.SAP.JournalEntries;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Application;
using CylaLia.ProcessForce.UI.Forms.SAP;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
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

        /// <summary>
        /// The PItemEvent is passed by ref, so an override could replace it for the caller, but
        /// none of these overrides touches it.
        /// </summary>
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
