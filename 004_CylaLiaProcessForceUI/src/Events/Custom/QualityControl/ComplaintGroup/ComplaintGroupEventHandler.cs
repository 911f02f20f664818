/*
 * Item-event handler that returns true only for events whose FormTypeEx equals
 * DORBEFEN_ComplaintGrp, the same identifier given to EnableEvent, and false for every other form
 * type.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    internal class ComplaintGroupEventHandler : ApplicationItemEvent
    {
        public ComplaintGroupEventHandler()
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ComplaintGrp";
        }
    }
}
