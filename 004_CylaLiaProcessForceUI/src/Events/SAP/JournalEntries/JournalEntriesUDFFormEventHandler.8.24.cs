/*
 * Registers this handler under the code given in EnableEvent and overrides five item events
 * (focus, grid sort before and after, item press before and after), each only passing its
 * arguments to the base class so the PostSharp Log aspect records the call.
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
        /// itemEvent is passed by ref, so any change the base method makes to it reaches the caller
        /// unchanged.
        /// </summary>
        [Log]
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent) => base.OnGotFocusBefore(FormUID, ref itemEvent);

        [Log]
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent) => base.OnGridSortAfter(FormUID, ref itemEvent);

        [Log]
        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent) => base.OnGridSortBefore(FormUID, ref itemEvent);
        
        [Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent) => base.OnItemPressedAfter(FormUID, ref itemEvent);

        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent) => base.OnItemPressedBefore(FormUID, ref itemEvent);
    }
}
