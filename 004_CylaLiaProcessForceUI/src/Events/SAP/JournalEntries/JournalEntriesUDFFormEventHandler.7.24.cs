/*
 * Declares an item-event handler bound through EnableEvent. Its resize, unload and got-focus
 * overrides have empty bodies, so these callbacks do nothing here.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The event code is passed as a string, exactly as written; the class keeps no state of its
    /// own.
    /// </summary>
    [EnableEvent("-392")]
    [ExtremelyExplicitlyLogged]
    class JournalEntriesUDFFormEventHandler:ApplicationItemEvent
    {
        /// <summary>
        /// Each override takes the event by ref but never changes it.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent) { }
    }
}
