using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.ProcessForce.CapacityCalendarControl;
using CylaLia.ProcessForce.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrder;
using SAPbouiCOM;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    /// <summary>
    /// Subscribes this handler only to context menu events of forms whose type is
    /// "DORBEFEN_ManufacOrd"; all handling behavior comes from ApplicationContextMenuEvent, since the
    /// class body is empty.
    /// </summary>
    [EnableEvent("DORBEFEN_ManufacOrd")]
    class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
    }
}
