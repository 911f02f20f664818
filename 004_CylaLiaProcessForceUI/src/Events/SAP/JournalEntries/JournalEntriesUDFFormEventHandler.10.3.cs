/*
 * Handles item events for the form type named in EnableEvent by overriding five key-down,
 * lost-focus and matrix-collapse callbacks of ApplicationItemEvent. Each override returns at once,
 * so the Log aspect's trace is all a call leaves behind.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using NLog;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so whatever the base class does for these
        /// events is replaced by an immediate return.
        /// </summary>
        [Log]
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }

        [Log]
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }

        [Log]
        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }

        [Log]
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }

        [Log]
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }
    }
}
