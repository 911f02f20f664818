using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Empty, so claimed events get no action here.
        /// </summary>
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Claims only events whose FormTypeEx is exactly "DORBEFEN_PrtParams"; matching is
            // case-sensitive.
            return itemEvent.FormTypeEx == "DORBEFEN_PrtParams";
        }
    }
}
