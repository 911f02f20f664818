/*
 * Item event handler that does no work of its own beyond reporting whether the event came from its
 * form type.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InspectionLvl")]
    class InspectionLevelEventHandler : ApplicationItemEvent
    {
        public InspectionLevelEventHandler()
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // True only for DORBEFEN_InspectionLvl forms; any other type gives false.
            var renderResult = itemEvent.FormTypeEx == "DORBEFEN_InspectionLvl";

            return renderResult;
        }
    }
}
