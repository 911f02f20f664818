using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.Identities.BillOfMaterial;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Documents.Other;
using CylaLia.ProcessForce.API.Documents.Other.ProductionTechDrawing;
using CylaLia.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    /// <summary>
    /// Registers this handler for context-menu events on the "DORBEFEN_ManufacOrd" screen; the class
    /// body is empty, so every behaviour comes from ApplicationContextMenuEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_ManufacOrd")]
    class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {

    }
}
