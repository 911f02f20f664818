/*
 * Marks this class with the EnableEvent attribute and overrides five key, focus and
 * matrix-collapse callbacks of ApplicationItemEvent, each with an empty body.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so any handling ApplicationItemEvent
        /// gives these events is skipped for this class.
        /// </summary>
        public override void OnKeyDownAfter(
    string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnKeyDownBefore(
    string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnLostFocusAfter(
    string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnLostFocusBefore(
    string FormUID, ref PItemEvent itemEvent)
        {
        }
        /// <summary>
        /// Unlike the key and focus events, matrix collapse is overridden in this class only for
        /// its after stage.
        /// </summary>
        public override void OnMatrixCollapsePressedAfter(
    string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
