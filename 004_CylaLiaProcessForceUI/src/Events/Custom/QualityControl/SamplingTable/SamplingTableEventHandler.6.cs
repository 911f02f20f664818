using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core.Logging;
using Logger = CylaLia.ProcessForce.API.Core.Logging.Logger;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    class SamplingTableEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for item events whose form type is "DORBEFEN_SamplingTbl"; events
            // from every other form get false.
            return itemEvent.FormTypeEx == "DORBEFEN_SamplingTbl";
        }
    }
}
