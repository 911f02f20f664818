/*
 * Overrides the resize, unload and got-focus events of an ApplicationItemEvent class that the
 * EnableEvent attribute ties to "-392"; each override has an empty body, so these events get no
 * added handling here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.DrillToLogic;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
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

        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // This return ends the method just as an empty body would, so a focus change runs no
            // code.
            return;

        }
    }
}
