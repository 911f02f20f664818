/*
 * Item event handler bound to the DORBEFEN_TestPrclGrp form type; it does no work of its own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    [EnableEvent("DORBEFEN_TestPrclGrp")]
    class TestProtocolGroupEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // True only when FormTypeEx matches exactly, since C# string equality is ordinal and
            // case-sensitive.
            return itemEvent.FormTypeEx == "DORBEFEN_TestPrclGrp";
        }
    }
}
