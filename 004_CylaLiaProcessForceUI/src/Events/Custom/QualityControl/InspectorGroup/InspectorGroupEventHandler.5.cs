using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [EnableEvent("DORBEFEN_InspectorGrp")]
    class InspectorGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {      
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Accepts the event only when it comes from a form of type DORBEFEN_InspectorGrp; events
            // from any other form type return false.
            bool baseResult = itemEvent.FormTypeEx == "DORBEFEN_InspectorGrp";
            return baseResult;
        }
    }
}
