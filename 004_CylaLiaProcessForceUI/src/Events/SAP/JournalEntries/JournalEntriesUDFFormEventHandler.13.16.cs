/*
 * For print, print-data and right-click events, before and after, this handler only calls
 * SBO.SetActiveApplication; it has no other logic.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The EnableEvent value "-392" chooses which events reach this handler.
    /// </summary>
    [EnableEvent("-392")]
    [ExtremeExceptionLogger]
    [ExtremeDebug]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override ignores FormUID and leaves itemEvent unchanged despite the ref, so other
        /// handlers receive the event as it arrived.
        /// </summary>
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SBO.SetActiveApplication();
        }

        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SBO.SetActiveApplication();
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SBO.SetActiveApplication();
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SBO.SetActiveApplication();
        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SBO.SetActiveApplication();
        }
    }
}
