/*
 * Handles item events for the form named in the attribute, building on ApplicationItemEvent. Each
 * of its five overrides passes the form ID and the event straight to the base implementation and
 * adds nothing, so the base class decides how these events behave.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Scheduling.COM;
using CylaLia.ProcessForce.UI.Events.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using CylaLia.Core.UI.Attributes;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Because itemEvent is passed by ref, any change the base implementation makes to the
        /// event reaches the caller.
        /// </summary>
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintAfter(FormUID, ref itemEvent);
        }

        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintBefore(FormUID, ref itemEvent);
        }

        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataAfter(FormUID, ref itemEvent);
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataBefore(FormUID, ref itemEvent);
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickAfter(FormUID, ref itemEvent);
        }
    }
}
