/*
 * Subscribes an ApplicationItemEvent subclass through the EnableEvent attribute and overrides five
 * key, focus and matrix-collapse hooks with empty bodies, so these events run no code here.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Extensions;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// No override calls its base method, so any base handling of these five events is replaced
        /// by doing nothing.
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
