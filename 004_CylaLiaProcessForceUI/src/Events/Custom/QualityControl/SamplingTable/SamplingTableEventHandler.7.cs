/*
 * Item-event handler for the sampling table form that only filters events.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    internal class SamplingTableEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only when the event's form type matches the sampling table type.
            return itemEvent.FormTypeEx == "DORBEFEN_SamplingTbl";
        }
    }
}
