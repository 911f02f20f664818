/*
 * Item-event handler that returns true only for events whose FormTypeEx equals
 * "DORBEFEN_SamplingTbl" and false for any other form; it does nothing else.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    class SamplingTableEventHandler : ApplicationItemEvent
    {
        public SamplingTableEventHandler()
        {

        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_SamplingTbl";
        }
    }
}
