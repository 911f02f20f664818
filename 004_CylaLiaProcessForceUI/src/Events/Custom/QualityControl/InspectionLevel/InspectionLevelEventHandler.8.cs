/*
 * Item-event handler for the DORBEFEN_InspectionLvl form that overrides only HandleEvent, so it
 * accepts item events from that form type alone.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InspectionLvl")]
    class InspectionLevelEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        public InspectionLevelEventHandler()
            : base()
        {
        }

        public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_InspectionLvl");
        }
    }
}
