/*
 * Handles data events for the form registered under "-392" by subclassing ApplicationItemEvent.
 * The add-before event is passed to the base class, while delete and load events, before and
 * after, are overridden with empty bodies, so the base handling for those events does not run.
 */
using CylaLia.ProcessForce.BO.Infrastructure;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.BO.Activities.AdjustmentVariances;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.ProcessForce.BO.Wrappers;
using CylaLia.ProcessForce.Core;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    [ExtreemeLogging()]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {


        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Forwarding keeps the base add-before handling, along with any changes it makes to
            // itemEvent through the ref parameter.
            base.OnFormDataAddBefore(FormUID, ref itemEvent);
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

    }
}
