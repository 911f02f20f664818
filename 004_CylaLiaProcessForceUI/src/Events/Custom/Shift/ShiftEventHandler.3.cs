using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Shift;

namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    /// <summary>
    /// Item handler for DORBEFEN_Shift forms; it only restricts events to that form type.
    /// </summary>
    [EnableEvent("DORBEFEN_Shift")]
    class ShiftEventHandler : ApplicationItemEvent
    {
        public ShiftEventHandler()
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Shift";
        }
    }
}
