/*
 * Limits item event handling to forms whose FormTypeEx is DORBEFEN_InspectionLvl; HandleEvent
 * returns false for any other form type.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    [EnableEvent("DORBEFEN_InspectionLvl")]
    class InspectionLevelEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_InspectionLvl";
        }
    }
}
