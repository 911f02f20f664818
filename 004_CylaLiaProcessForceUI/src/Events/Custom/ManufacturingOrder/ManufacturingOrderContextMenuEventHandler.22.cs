using CylaLia.Core.UI.Events;

// Custom EventHandler to Manufacturing Order table

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    using System;
    using System.Windows.Forms;

    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.Customer;
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
    using CylaLia.ProcessForce.API.Documents.PickOrder;
    using CylaLia.ProcessForce.API.Documents.QualityControl;
    using CylaLia.ProcessForce.API.Enumerators;
    using CylaLia.ProcessForce.API.Generators;
    using CylaLia.ProcessForce.API.MasterData;
    using CylaLia.ProcessForce.API.Tools;
    using CylaLia.ProcessForce.Models;

    /// <summary>
    /// Registers this handler for the DORBEFEN_ManufacOrd document type; with an empty body, every
    /// context-menu event for it runs only the behaviour inherited from
    /// ApplicationContextMenuEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
    }
}
