/*
 * Registers an item-event handler through the EnableEvent attribute; its resize, unload and
 * got-focus overrides all have empty bodies, so the class does nothing when these events arrive.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each empty override replaces the base class method for its event, so deleting one brings
        /// back the base behaviour for that event.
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
