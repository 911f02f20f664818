/*
 * Tags the handler with one form type key and returns true only for item events whose FormTypeEx
 * equals that same key.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Counter
{
    
    [EnableEvent("DORBEFEN_CtScheme")]
    internal class CounterSchemeEventHandler : ApplicationItemEvent
    {
        public CounterSchemeEventHandler() : base() { }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // String == compares ordinally and case-sensitively, and a null FormTypeEx yields
            // false.
            return itemEvent.FormTypeEx == "DORBEFEN_CtScheme";
        }
    }
}
