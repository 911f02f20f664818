/*
 * Registers, through the EnableEvent attribute, five matrix event overrides that each pass the
 * form ID and event straight to the ApplicationItemEvent base, so behaviour stays the base
 * class's.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Because itemEvent is passed by ref, the caller sees any change the base makes to it, and
        /// code placed before or after the base call runs before or after that handling.
        /// </summary>
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixCollapsePressedBefore(FormUID, ref itemEvent);
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedAfter(FormUID, ref itemEvent);
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadAfter(FormUID, ref itemEvent);
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadBefore(FormUID, ref itemEvent);
        }
    }
}
