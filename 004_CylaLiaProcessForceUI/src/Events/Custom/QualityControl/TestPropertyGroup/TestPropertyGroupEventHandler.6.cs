/*
 * Limits item events for the test property group form to that form type, and adds no item handling
 * of its own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    class TestPropertyGroupEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_TestPrpGrp";
        }
    }
}
