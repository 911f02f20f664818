/*
 * Handles an item event only when its form type matches the DORBEFEN_InspectorGrp form named in
 * the attribute.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [EnableEvent("DORBEFEN_InspectorGrp")]
    class InspectorGroupEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // An exact, case-sensitive match; any other form type returns false.
            var result = itemEvent.FormTypeEx == "DORBEFEN_InspectorGrp";

            return result;
        }
    }
}
