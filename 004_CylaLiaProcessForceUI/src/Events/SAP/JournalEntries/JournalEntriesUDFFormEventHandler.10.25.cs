/*
 * Subclasses ApplicationItemEvent and overrides its key-down, lost-focus and matrix-collapse
 * callbacks, each with an empty body, so none of these events causes any action from this class.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The attribute's string argument is kept exactly as written.
    /// </summary>
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Before and after variants are overridden separately, and since every body is empty, none
        /// of them modifies the PItemEvent passed by reference.
        /// </summary>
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

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
