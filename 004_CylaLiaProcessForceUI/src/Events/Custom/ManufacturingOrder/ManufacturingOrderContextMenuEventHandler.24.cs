using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.ProcessForce.UI.Documents.PickOrders;
using CylaLia.ProcessForce.UI.Documents;
using CylaLia.Core;
using ctApp = CylaLia.Core.Application;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    /// <summary>
    /// The class body is empty, so context-menu handling on forms of type "DORBEFEN_ManufacOrd" comes
    /// entirely from the inherited ApplicationContextMenuEvent; the attribute string must match
    /// that form type.
    /// </summary>
    [EnableEvent("DORBEFEN_ManufacOrd")]
    class ManufacturingOrderContextMenuEventHandler : Core.UI.Events.ApplicationContextMenuEvent
    {
    }
}
