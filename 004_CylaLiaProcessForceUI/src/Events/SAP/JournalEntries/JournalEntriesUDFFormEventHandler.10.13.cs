/*
 * Declares an ApplicationItemEvent subclass tagged with EnableEvent for form type -392 whose
 * key-down, lost-focus and matrix-collapse overrides do nothing and never call the base versions.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    //-392 - AddEdit.Form - Journal entries
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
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
        /// Only the after variant of matrix collapse is overridden, so the before variant keeps the
        /// base class behaviour.
        /// </summary>
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
