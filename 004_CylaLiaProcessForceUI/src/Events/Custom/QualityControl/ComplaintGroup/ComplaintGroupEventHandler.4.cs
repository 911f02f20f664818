using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    /// <summary>
    /// Events reach this handler only when their form type matches DORBEFEN_ComplaintGrp; it adds no
    /// behaviour of its own beyond that filter.
    /// </summary>
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    class ComplaintGroupEventHandler : ApplicationItemEvent
    {
        public ComplaintGroupEventHandler() : base() { }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for the complaint group form type, so events from other screens
            // are not handled here.
            return itemEvent.FormTypeEx == "DORBEFEN_ComplaintGrp";
        }
    }
}
