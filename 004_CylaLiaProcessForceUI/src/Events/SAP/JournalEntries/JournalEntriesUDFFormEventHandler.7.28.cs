/*
 * Declares an item-event handler whose five overrides all have empty bodies, so these events do
 * nothing in this class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The identifier is passed as a string, including the minus sign.
    /// </summary>
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of the overrides call base, so the ApplicationItemEvent versions of these handlers
        /// are skipped for this class.
        /// </summary>
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent) { }
    }
}
