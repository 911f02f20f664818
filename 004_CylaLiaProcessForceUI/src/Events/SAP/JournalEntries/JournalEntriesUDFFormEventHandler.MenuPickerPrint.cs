/*
 * Gives this partial handler empty overrides for the menu-click, picker-click and after-print
 * events of ApplicationItemEvent, so on these events its code takes no action.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    partial class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {


        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// The empty body leaves the passed itemEvent unchanged, even though it is taken by ref.
        /// </summary>
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
