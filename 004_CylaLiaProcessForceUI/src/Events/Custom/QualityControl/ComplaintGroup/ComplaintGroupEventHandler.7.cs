/*
 * Item event handler whose HandleEvent only reports whether the event's extended form type equals
 * DORBEFEN_ComplaintGrp.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    class ComplaintGroupEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Exact, case-sensitive comparison, so any other form type returns false.
            return itemEvent.FormTypeEx == "DORBEFEN_ComplaintGrp";
        }
    }
}
