/*
 * Subclasses ApplicationItemEvent and tags itself with "-392" through the EnableEvent attribute;
 * its five overrides for resize, unload and got-focus each forward the same FormUID and itemEvent
 * straight to the base method, so it behaves like the base class.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed on by ref, so any change the base method makes to it reaches the
        /// original caller.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormResizeAfter(FormUID, ref itemEvent);
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormResizeBefore(FormUID, ref itemEvent);
        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormUnLoadAfter(FormUID, ref itemEvent);

        }

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormUnLoadBefore(FormUID, ref itemEvent);
        }

        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGotFocusAfter(FormUID, ref itemEvent);
        }
    }
}
