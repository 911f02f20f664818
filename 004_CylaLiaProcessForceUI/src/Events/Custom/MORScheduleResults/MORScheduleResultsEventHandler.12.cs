using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    [EnableEvent("DORBEFEN_MORSEMRESH")]
    internal partial class MORScheduleResultsEventHandler : ApplicationItemEvent
    {
        #region Reschedule      
        /// <summary>
        /// Static entry point that takes a form ID, looks up the handler registered under
        /// "DORBEFEN_MORSEMRESH" and runs its instance Reschedule; FormUID is never read.
        /// </summary>
        private static void Reschedule(string FormUID)
        {
            MORScheduleResultsEventHandler eventHandler = CylaLia.Core.Application.SBOApplication.Events["DORBEFEN_MORSEMRESH"] as MORScheduleResultsEventHandler;
            eventHandler.Reschedule();
        }
        private int GetParentDocEntryToReschedule(List<IManufacturingOrder> mors, IManufacturingOrder mor)
        {
            // Zero means the order has no parent, so no parent is rescheduled.
            if (mor.U_ParentMorDocEntry == 0)
                return 0;
           // Returns the parent only when a listed order has this order among its Parents;
           // otherwise returns 0. The cast assumes every listed order is a ManufacturingOrder.
           var foundMors = mors.Where(p => (p as ManufacturingOrder).Parents.Any(r=> r == mor)).ToList();
            if(foundMors.Count == 0)
                return 0;
            else
            {
                return mor.U_ParentMorDocEntry;
            }

        }
        #endregion
    }
}
