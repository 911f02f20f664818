/*
 * Item events for the form type named in EnableEvent are routed to this class. Its five overridden
 * hooks all have empty bodies, so those events reach it but trigger no action.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        #region Form events

        /// <summary>
        /// None of these overrides calls base, so any base implementation of these hooks does not
        /// run for this form.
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

        #endregion
    }
}
