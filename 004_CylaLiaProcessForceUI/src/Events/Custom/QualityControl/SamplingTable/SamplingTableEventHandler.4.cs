/*
 * Item events are accepted only when the form type is "DORBEFEN_SamplingTbl".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    internal class SamplingTableEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Exact match only: any other value, including null, gives false.
            bool hasBubbleEvent = itemEvent.FormTypeEx == "DORBEFEN_SamplingTbl";

            return hasBubbleEvent;
        }
    }
}
