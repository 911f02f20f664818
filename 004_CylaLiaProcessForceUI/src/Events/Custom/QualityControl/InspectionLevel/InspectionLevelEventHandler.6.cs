/*
 * Handles item events for the DORBEFEN_InspectionLvl form type, and overrides only the check that
 * decides which events it accepts.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [EnableEvent("DORBEFEN_InspectionLvl")]
    class InspectionLevelEventHandler : ApplicationItemEvent
    {
        public InspectionLevelEventHandler() : base()
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Accepts an event only when its extended form type exactly matches this string,
            // compared case-sensitively.
            return itemEvent.FormTypeEx == "DORBEFEN_InspectionLvl";
        }
    }
}
