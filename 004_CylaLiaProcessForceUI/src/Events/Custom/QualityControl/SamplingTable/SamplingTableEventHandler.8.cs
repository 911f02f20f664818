/*
 * Item event handler that accepts an item event only when its extended form type equals the string
 * also given to EnableEvent.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    internal class SamplingTableEventHandler : ApplicationItemEvent
    {
        public SamplingTableEventHandler()
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type return false.
            return itemEvent.FormTypeEx == "DORBEFEN_SamplingTbl";
        }
    }
}
