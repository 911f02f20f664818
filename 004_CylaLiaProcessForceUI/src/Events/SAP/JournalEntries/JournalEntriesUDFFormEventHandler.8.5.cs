/*
 * Handles resize, unload and got-focus events by overriding five ApplicationItemEvent callbacks,
 * each passing its arguments straight to the base method.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref, so any change the base method makes to it reaches the
        /// caller. Code placed before the base call sees the event before those changes.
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
