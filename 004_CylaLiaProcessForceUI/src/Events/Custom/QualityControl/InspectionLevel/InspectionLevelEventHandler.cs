/*
 * Item-event handler for DORBEFEN_InspectionLvl forms that does no work of its own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [EnableEvent("DORBEFEN_InspectionLvl")]
    internal class InspectionLevelEventHandler : ApplicationItemEvent
    {
        public InspectionLevelEventHandler()
        {
        }


        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The result is true only when the event's extended form type matches exactly.
            return itemEvent.FormTypeEx == "DORBEFEN_InspectionLvl";
        }
    }
}
