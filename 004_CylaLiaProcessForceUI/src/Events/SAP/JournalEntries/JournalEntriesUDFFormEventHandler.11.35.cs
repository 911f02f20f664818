/*
 * Event handler bound by its attribute to form type "-392", with exceptions logged; each of its
 * five overrides (menu clicks, picker clicks and print) only forwards the form ID and the
 * by-reference event to the base class, so its behavior is that of ApplicationItemEvent.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Extensions;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CF = CylaLia.ProcessForce.API.Core.CoreFunctions;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// Final UDF Form used when there are only UDF's in the PF column user fields
    /// </summary>
    [EnableEvent("-392")]
    [LogExceptions]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// When adding logic here, keep the base call, since the event is passed by reference and
        /// base handling may read or change it.
        /// </summary>
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMenuClickAfter(FormUID, ref itemEvent);
        }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMenuClickBefore(FormUID, ref itemEvent);
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPickerClickedAfter(FormUID, ref itemEvent);
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPickerClickedBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Only the after-print hook is overridden in this class; no before-print override is
        /// declared.
        /// </summary>
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintAfter(FormUID, ref itemEvent);
        }
    }
}
