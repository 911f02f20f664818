/*
 * Item events are handled only for the reason group form, and any failure in that check is logged
 * and rethrown.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using Log = CylaLia.Core.UI.Events.LogHelper;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonGroup
{

    [EnableEvent("DORBEFEN_ReasonGrp")]
    class ReasonGroupEventHandler : ApplicationItemEvent
    {
        public ReasonGroupEventHandler()
        {
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only when the form type is exactly "DORBEFEN_ReasonGrp". Any other
                // form gets false.
                return itemEvent.FormTypeEx == "DORBEFEN_ReasonGrp";
            }
            catch (Exception ex)
            {
                Log.Error("Cannot handle QC Reason Group Form", ex);
                throw;
            }
        }
    }
}
