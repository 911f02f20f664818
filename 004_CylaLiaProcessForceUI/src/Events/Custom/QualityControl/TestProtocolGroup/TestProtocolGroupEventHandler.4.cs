/*
 * Limits item events for the test protocol group form to that form type, and adds no item handling
 * of its own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    [EnableEvent("DORBEFEN_TestPrclGrp")]
    class TestProtocolGroupEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_TestPrclGrp";
        }
    }
}
