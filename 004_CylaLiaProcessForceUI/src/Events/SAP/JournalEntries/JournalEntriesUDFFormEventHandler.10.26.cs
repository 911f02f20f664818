/*
 * Handles menu click, picker click and print events for the id given to EnableEvent. Each of the
 * five overrides passes the form id and the event by reference to the ApplicationItemEvent base,
 * so the only thing it adds is PostSharp logging under the "extreeme" profile.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        [Log("extreeme")]
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Because itemEvent is passed by ref, any change the base makes to it reaches the
            // caller.
            base.OnMenuClickAfter(FormUID, ref itemEvent);
        }

        [Log("extreeme")]
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMenuClickBefore(FormUID, ref itemEvent);
        }

        [Log("extreeme")]
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPickerClickedAfter(FormUID, ref itemEvent);
        }

        [Log("extreeme")]
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPickerClickedBefore(FormUID, ref itemEvent);
        }

        [Log("extreeme")]
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The print event has an After override but no Before one.
            base.OnPrintAfter(FormUID, ref itemEvent);
        }
    }
}
