/*
 * Item-event handler registered for DORBEFEN_SamplingTbl that does no work of its own beyond
 * choosing which events it accepts.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Backends.NLog;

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
            // True only when the event's form type exactly matches the registered identifier.
            // Events from any other form are declined.
            return itemEvent.FormTypeEx == "DORBEFEN_SamplingTbl";
        }
    }
}
