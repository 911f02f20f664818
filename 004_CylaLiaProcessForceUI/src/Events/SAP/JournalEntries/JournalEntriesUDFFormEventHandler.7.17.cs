/*
 * Derives from ApplicationItemEvent and overrides five form handlers for key-down, load and
 * menu-highlight, both before and after. Each override only calls the base method with the same
 * arguments, so these events behave exactly as they do in the base class.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.SAPEventFilters;
using CylaLia.ProcessForce.BusinessLayer.Classes.Activities.ActivityTransactions;
using CylaLia.ProcessForce.UI.AddOns;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is forwarded by ref, so any change the base method makes to it reaches the
        /// caller.
        /// </summary>
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownBefore(FormUID, ref itemEvent);

        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// The before and after pair both defer entirely to the base class.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadBefore(FormUID, ref itemEvent);
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightAfter(FormUID, ref itemEvent);
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightBefore(FormUID, ref itemEvent);
        }


    }
}
