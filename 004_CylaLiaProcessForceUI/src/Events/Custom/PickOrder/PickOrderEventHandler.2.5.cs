using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    /// <summary>
    /// Empty body: the attribute alone turns on item events for "DORBEFEN_PickOrder".
    /// </summary>
    [EnableEvent("DORBEFEN_PickOrder")]
    internal class PickOrderEventHandler : ApplicationItemEvent
    {
    }
}
