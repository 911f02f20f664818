/*
 * Declares an item-event handler, tagged with an EnableEvent attribute, whose five overrides for
 * got-focus, grid-sort and item-pressed events have empty bodies and do nothing when called.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using MFForms = CylaLia.Core.UI.Forms.Managed;
using CylaLia.ProcessForce.UI.Chains.MBT;
using CylaLia.ProcessForce.UI.Managed.Helpers;
using SapFormMode = SAPbouiCOM.BoFormMode;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// Holds no fields, so every override is stateless and calls may arrive in any order.
    /// </summary>
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each body is empty, so the itemEvent passed by ref comes back unchanged.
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
