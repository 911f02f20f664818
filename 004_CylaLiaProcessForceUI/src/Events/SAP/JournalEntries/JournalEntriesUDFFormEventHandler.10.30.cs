/*
 * Registers item-event handling for the form id -392 and overrides five key, focus and
 * matrix-collapse callbacks with empty bodies, so each call only passes through the PostSharp
 * logging attached to it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// All five overrides share the "extreeme" Log profile, so every one of these events is
        /// logged though none changes the form.
        /// </summary>
        [Log("extreeme")]
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log("extreeme")]
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log("extreeme")]
        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log("extreeme")]
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log("extreeme")]
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
