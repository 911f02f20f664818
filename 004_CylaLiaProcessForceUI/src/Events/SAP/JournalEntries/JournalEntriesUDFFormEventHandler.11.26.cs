/*
 * Binds an item-event handler to the form keyed "-392". Its print, print-data and right-click
 * overrides, both before and after, only pass the form ID and event to the ApplicationItemEvent
 * base, so behaviour matches the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The event is passed by ref, so any change the base makes to it reaches the caller.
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
           // Any form-specific logic placed here must keep this base call.
           base.OnRightClickAfter(FormUID, ref itemEvent);
        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickBefore(FormUID, ref itemEvent);
        }
    }
}
