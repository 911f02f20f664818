/*
 * Declares an item-event handler for JournalEntries whose five overrides, for key-down, lost-focus
 * and matrix-collapse, all have empty bodies, so they do nothing when called.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    /// <summary>
    /// The string argument is passed to EnableEvent as written.
    /// </summary>
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Only the After stage of matrix-collapse is overridden here.
        /// </summary>
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
