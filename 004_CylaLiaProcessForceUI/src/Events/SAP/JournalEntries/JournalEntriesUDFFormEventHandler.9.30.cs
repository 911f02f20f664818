/*
 * Handles item events for the form given by the EnableEvent attribute, overriding the focus,
 * grid-sort and item-pressed callbacks with empty bodies.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Interfaces;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override here is empty and does not call the base method, so no base behaviour for
        /// these events runs for this form.
        /// </summary>
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
