/*
 * Receives item events for whatever the EnableEvent attribute selects, and overrides five focus,
 * grid-sort and item-press hooks with empty bodies, so this handler does nothing on those events.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using System.Diagnostics.CodeAnalysis;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The EnableEvent argument decides which events reach this handler. Changing it changes where
    /// these overrides apply.
    /// </summary>
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {

        /// <summary>
        /// Both Before and After variants are overridden for grid sort and item press, but only the
        /// Before variant for got-focus.
        /// </summary>
        public override void OnGotFocusBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
        public override void OnGridSortAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
        public override void OnGridSortBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

        }

    }
}
