/*
 * Accepts an item event only when it comes from the inspector group form type, and returns false
 * for events from any other form type.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    [EnableEvent("DORBEFEN_InspectorGrp")]
    internal class InspectorGroupEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_InspectorGrp";
        }
    }
}
