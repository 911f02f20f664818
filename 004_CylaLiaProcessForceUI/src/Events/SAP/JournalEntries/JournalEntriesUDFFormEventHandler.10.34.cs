/*
 * Subclasses ApplicationItemEvent and overrides its menu-click, picker-click and after-print
 * callbacks with empty bodies, so these events reach this class and return without any action.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Controls;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.UDO;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UD;
using static CylaLia.ProcessForce.UI.Events.SAP.CustomItems.CustomItemEventHandler;
using CylaLia.ProcessForce.Linq.proc;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The string argument is the id this handler is enabled for; it is used as given.
    /// </summary>
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Neither menu-click override assigns itemEvent, so the ref argument returns to the caller
        /// unchanged.
        /// </summary>
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        /// <summary>
        /// The picker overrides likewise leave itemEvent unchanged.
        /// </summary>
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Only the after-print callback is overridden for printing, and it also does nothing.
        /// </summary>
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
