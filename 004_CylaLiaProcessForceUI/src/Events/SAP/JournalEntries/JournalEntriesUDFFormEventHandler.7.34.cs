/*
 * Overrides five ApplicationItemEvent handlers for form resize, form unload and got-focus events;
 * each passes its form ID and event straight to the base method, so behaviour stays that of the
 * base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.BaseUI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed on by ref, so any change the base method makes to it reaches the
        /// caller.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent) => base.OnFormResizeAfter(FormUID, ref itemEvent);

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent) => base.OnFormResizeBefore(FormUID, ref itemEvent);

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent) => base.OnFormUnLoadAfter(FormUID, ref itemEvent);

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent) => base.OnFormUnLoadBefore(FormUID, ref itemEvent);

        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent) => base.OnGotFocusAfter(FormUID, ref itemEvent);
    }
}
