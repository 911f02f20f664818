/*
 * Declares an event handler class tagged with identifier "-392" whose menu-click, picker-click and
 * print overrides all have empty bodies, so those events are handled here without any action.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls base, so any behavior in the base class's versions is
        /// replaced rather than extended.
        /// </summary>
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        { }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        { }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        { }

        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
