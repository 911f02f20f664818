using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.ItemEventsArgs;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Adds nothing beyond the default handling.
        /// </summary>
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnEveryEvent(FormUID, ref itemEvent);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from the "DORBEFEN_PrtParams" form type are accepted; events from every
            // other form are left to other handlers.
            bool handle = itemEvent.FormTypeEx == "DORBEFEN_PrtParams";
            return handle;
        }
    }
}
