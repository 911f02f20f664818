/*
 * Overrides five matrix item-event hooks of ApplicationItemEvent, each only forwarding to the base
 * implementation, so PostSharp's [Log] aspect adds logging around these calls while their
 * behaviour stays that of the base class.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.InjectionPoint;
using CylaLia.ProcessForce.UI.Events.SAP.ToolsMenu;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The EnableEvent attribute carries the value -392 as a string, and the class applies to
    /// whatever that value selects.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed on by ref without change, so any change the base makes to it
            // reaches the caller.
            base.OnMatrixCollapsePressedBefore(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedAfter(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadAfter(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadBefore(FormUID, ref itemEvent);
        }
    }
}
