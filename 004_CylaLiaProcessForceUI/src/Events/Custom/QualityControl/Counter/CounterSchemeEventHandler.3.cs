/*
 * Item-event handler that reports whether an incoming event belongs to one custom form type.
 */
using CylaLia.ProcessForce.API.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Counter
{
    [EnableEvent("DORBEFEN_CtScheme")]
    class CounterSchemeEventHandler : ApplicationItemEvent
    {
        public CounterSchemeEventHandler()
        {

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only on an exact match with the same value given to the class
            // attribute, so the two literals should be edited together.
            return itemEvent.FormTypeEx == "DORBEFEN_CtScheme";
        }
    }
}
