/*
 * Refreshes user-defined fields on forms of type -392 through a shared global handler, recording a
 * reference size before each resize and refilling the fields after a resize or when focus is
 * gained.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]

    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        override public void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Global.UDFHandler.FillUDFs();
        }

        override public void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs on the before-resize event, so the size is recorded ahead of the refill in
            // OnFormResizeAfter.
            Global.UDFHandler.SetReferenceSize();
        }

        /// <summary>
        /// Unload events take no action.
        /// </summary>
        override public void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        override public void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        override public void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Global.UDFHandler.FillUDFs();
        }
    }
}
