/*
 * Subscribes an ApplicationItemEvent subclass through EnableEvent("-392") and overrides five
 * item-event callbacks, each marked Trace and each with an empty body, so none of them does any
 * handling here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Logging;

using CylaLia.ProcessForce.API;

using CylaLia.ProcessForce.Nlog;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        [Trace]
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Trace]
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Trace]
        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Trace]
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Unlike the key-down and lost-focus pairs, matrix collapse has only its after callback
        /// overridden in this class.
        /// </summary>
        [Trace]
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
