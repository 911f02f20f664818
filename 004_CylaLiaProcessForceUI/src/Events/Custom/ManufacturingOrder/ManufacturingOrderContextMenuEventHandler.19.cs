using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Base;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI;
using CylaLia.Core.DI;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_ManufacOrd"; base context-menu handling applies
    /// unchanged.
    /// </summary>
    [EnableEvent("DORBEFEN_ManufacOrd")]
    partial class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
    }
}
