/*
 * Handles item events for the form named in the EnableEvent attribute. Each of its five matrix
 * handlers passes the form ID and event straight to SetVisibilityOfLastInActionColumn, so that
 * column's visibility is reapplied whenever the matrix collapses, loads or has a link pressed.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Forms;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SetVisibilityOfLastInActionColumn(FormUID, ref itemEvent);
        }
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SetVisibilityOfLastInActionColumn(FormUID, ref itemEvent);
        }
        /// <summary>
        /// Link presses and loads are handled in both phases, so visibility is set before the
        /// action runs and again after it.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SetVisibilityOfLastInActionColumn(FormUID, ref itemEvent);
        }
        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SetVisibilityOfLastInActionColumn(FormUID, ref itemEvent);
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SetVisibilityOfLastInActionColumn(FormUID, ref itemEvent);
        }
    }

}
