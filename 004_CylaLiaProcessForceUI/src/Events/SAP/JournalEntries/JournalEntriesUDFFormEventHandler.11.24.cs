/*
 * Its five overrides of ApplicationItemEvent handlers all have empty bodies, so menu-click,
 * picker-click and after-print calls on this class take no action.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The string passed here is not read anywhere in this class.
    /// </summary>
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Only the after-print hook is overridden; this class has no before-print override.
        /// </summary>
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
