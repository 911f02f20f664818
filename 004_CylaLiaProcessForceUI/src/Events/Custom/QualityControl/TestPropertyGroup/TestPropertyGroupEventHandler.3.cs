/*
 * An item event handler for DORBEFEN_TestPrpGrp forms whose only logic is a filter on the event's
 * form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Cache;
using CylaLia.ProcessForce.API.Core.Cache.Data;
using CylaLia.ProcessForce.API.Core.Messages;
using CylaLia.ProcessForce.API.QualityControl;
using CylaLia.ProcessForce.UI.Controls.Custom.QualityControl.TestPropertyGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    class TestPropertyGroupEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Exact, case-sensitive string comparison; any other form type, including null,
            // returns false.
            return itemEvent.FormTypeEx == "DORBEFEN_TestPrpGrp";
        }
    }
}
