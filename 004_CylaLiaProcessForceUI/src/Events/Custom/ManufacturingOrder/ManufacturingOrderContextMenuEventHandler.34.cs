/*
 * Declares an empty ApplicationContextMenuEvent subclass tagged with EnableEvent, so it adds no
 * behavior beyond its base class.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
    }
}
