/*
 * Declares a context-menu event handler class that adds no members of its own, so all its
 * behaviour is inherited from ApplicationContextMenuEvent.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.ProcessForce.API.Services;
using CylaLia.ProcessForce.UI.Events.Custom.PickOrder;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    /// <summary>
    /// The EnableEvent attribute carries this string key, and the empty class body means every
    /// handling step runs in the base class.
    /// </summary>
    [EnableEvent("DORBEFEN_ManufacOrd")]
    class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
    }
}
