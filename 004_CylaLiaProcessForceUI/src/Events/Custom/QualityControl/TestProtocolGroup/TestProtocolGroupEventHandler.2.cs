/*
 * Item events are handled only when their extended form type equals DORBEFEN_TestPrclGrp.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    [EnableEvent("DORBEFEN_TestPrclGrp")]
    class TestProtocolGroupEventHandler : ApplicationItemEvent
    {
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // An exact, case-sensitive string match; any other form type returns false.
            return itemEvent.FormTypeEx == "DORBEFEN_TestPrclGrp";
        }

    }
}
