/*
 * Item-event handler for the DORBEFEN_InspectorGrp form that overrides only HandleEvent, so it
 * accepts item events from that form type alone.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InspectorGrp")]
    class InspectorGroupEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        public InspectorGroupEventHandler()
            : base()
        {
        }

        public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_InspectorGrp");
        }
    }
}
