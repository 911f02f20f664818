/*
 * Picks out item events raised by forms of type DORBEFEN_PrtParams; OnEveryEvent takes no action
 * on them.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // String equality here is exact and case-sensitive.
            return itemEvent.FormTypeEx == "DORBEFEN_PrtParams";
        }
    }
}
