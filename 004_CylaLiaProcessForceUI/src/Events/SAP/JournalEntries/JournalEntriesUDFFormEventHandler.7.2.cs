/*
 * Registers a handler, marked with the identifier "-392", for five form events. Each override only
 * calls the base ApplicationItemEvent method with the same arguments, so behaviour stays that of
 * the base class while PostSharp's Log aspect records the call.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        [Log("extreeme")]
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed by ref, so any change the base method makes to it reaches the
            // caller; dropping this call would skip the base handling.
            base.OnFormKeyDownBefore(FormUID, ref itemEvent);
        }

        [Log("extreeme")]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The same pass-through applies to the load, menu highlight and key-down events,
            // before and after.
            base.OnFormLoadAfter(FormUID, ref itemEvent);
        }

        [Log("extreeme")]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadBefore(FormUID, ref itemEvent);
        }

        [Log("extreeme")]
        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightAfter(FormUID, ref itemEvent);
        }

        [Log("extreeme")]
        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightBefore(FormUID, ref itemEvent);
        }
    }
}
