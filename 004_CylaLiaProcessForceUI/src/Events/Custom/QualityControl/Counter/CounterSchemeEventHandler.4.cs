using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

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
            // Returns true only for DORBEFEN_CtScheme events; keep this string identical to the
            // EnableEvent attribute above.
            return itemEvent.FormTypeEx == "DORBEFEN_CtScheme";
        }

    }
}
