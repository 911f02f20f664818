using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    using CylaLia.Core.UI.Events;

    /// <summary>
    /// Empty handler, so it adds nothing beyond the ApplicationItemEvent base for forms of type
    /// DORBEFEN_ManufacOrd.
    /// </summary>
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal class ManufacturingOrderEventHandler :ApplicationItemEvent
    {
    }
}
