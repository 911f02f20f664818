/*
 * Handler for the DORBEFEN_InspectorGrp form, which claims only item events from that form type
 * and adds no other behaviour.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    /// <summary>
    /// Inspector Group
    /// </summary>
    [LogException, Trace(AttributeExclude = true)]
    [EnableEvent("DORBEFEN_InspectorGrp")]
    class InspectorGroupEventHandler : ApplicationItemEvent
    {
        public InspectorGroupEventHandler() { }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // An exact, case-sensitive match, so item events from every other form are left
            // unhandled.
            return itemEvent.FormTypeEx == "DORBEFEN_InspectorGrp";
        }
    }
}
