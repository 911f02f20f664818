/*
 * Accepts item events only when their FormTypeEx equals the same identifier passed to EnableEvent,
 * returning false for every other form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    internal class TestPropertyGroupEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_TestPrpGrp";
        }
    }
}
