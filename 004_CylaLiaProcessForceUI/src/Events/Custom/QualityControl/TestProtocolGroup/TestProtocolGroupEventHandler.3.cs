using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    [EnableEvent("DORBEFEN_TestPrclGrp")]
    internal class TestProtocolGroupEventHandler : ApplicationItemEvent
    {
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result;
            // Only item events raised by the DORBEFEN_TestPrclGrp form are accepted; events from any
            // other form type return false.
            result = itemEvent.FormTypeEx == "DORBEFEN_TestPrclGrp";
            return result;
        }
    }
}
