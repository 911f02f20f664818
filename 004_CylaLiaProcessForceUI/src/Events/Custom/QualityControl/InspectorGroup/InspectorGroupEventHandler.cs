/*
 * Answers item events for DORBEFEN_InspectorGrp with whether the event came from that form type,
 * and does nothing else.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
    using PostSharp.Patterns.Diagnostics;



    [EnableEvent("DORBEFEN_InspectorGrp")]
    class InspectorGroupEventHandler : ApplicationItemEvent
    {
      

        public InspectorGroupEventHandler () {
            
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Any other FormTypeEx, including null, gives false.
            var bubbleEvent = itemEvent.FormTypeEx== "DORBEFEN_InspectorGrp"; 
            return bubbleEvent;
        }

    }
}
