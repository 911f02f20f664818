/*
 * Filters item events down to the DORBEFEN_SamplingTbl form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    [PostSharp.Patterns.Diagnostics.Log]
    internal class SamplingTableEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only on an exact FormTypeEx match, so events from any other form are
            // left unhandled.
            return itemEvent.FormTypeEx == "DORBEFEN_SamplingTbl";
        }
    }
}
