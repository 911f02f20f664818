using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Data;
using CylaLia.ProcessForce.UI.Documents.AdministratorMenu;
using CylaLia.ProcessForce.UI.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Documents.ManufacturingOrderSeries.CreateManufacturingOrder;
using CylaLia.Core.UI.Controller;
using CylaLia.Core.UI.Helpers;
using CylaLia.ProcessForce.UI.Extensions;
using CylaLia.ProcessForce.UI.Singletons;
using Menu = CylaLia.ProcessForce.UI.Singletons.Menu;
using MenuEvent = SAPbouiCOM.MenuEvent;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    /// <summary>
    /// Empty by design: all context-menu handling is inherited from ApplicationContextMenuEvent.
    /// The EnableEvent attribute limits it to the form type "DORBEFEN_ManufacOrd". Other form types
    /// need their own attributed handler.
    /// </summary>
    [EnableEvent("DORBEFEN_ManufacOrd")]
    class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
    }
}
