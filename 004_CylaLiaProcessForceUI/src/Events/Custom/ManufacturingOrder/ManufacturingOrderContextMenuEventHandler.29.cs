/*
 * Declares an empty subclass whose behaviour is all inherited from ApplicationContextMenuEvent.
 */
#region Directives
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    /// <summary>
    /// Only this attribute's string sets the class apart from its base.
    /// </summary>
    [EnableEvent("DORBEFEN_ManufacOrd")]
    class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
    }
}
