namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    using CircleProgressBar;
    using CylaLia.Core.Callbacks;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Database.Queries;
    using CylaLia.Core.UI.Api.Interfaces;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.AutomaticNumbering;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.Items;
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
    using CylaLia.ProcessForce.API.Enumerators;
    using CylaLia.ProcessForce.API.Generators;
    using CylaLia.ProcessForce.API.Items;
    using CylaLia.ProcessForce.Application;
    using CylaLia.ProcessForce.Core.Callbacks;
    using CylaLia.ProcessForce.Database;
    using CylaLia.ProcessForce.Infrastructure;
    using CylaLia.ProcessForce.UI.Documents.Forms.ManufacturingOrderForm.Containers;
    using CylaLia.ProcessForce.UI.Documents.Forms.ManufacturingOrderForm.Containers.Operations;
    using CylaLia.ProcessForce.UI.Documents.Forms.ManufacturingOrderForm.Containers.Operations.Resources;
    using CylaLia.ProcessForce.UI.Events.Helpers.ManufacturingOrder;
    using NLog;
    using SAPbouiCOM;
    using PickOrder = CylaLia.ProcessForce.API.Documents.PickOrder;

    /// <summary>
    /// The attribute binds this handler to the "DORBEFEN_ManufacOrd" form type, so that string must
    /// stay in step with the form's registered type or the handler won't receive that form's
    /// events. The class declares no members of its own, so every behaviour comes from
    /// ApplicationContextMenuEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_ManufacOrd")]
    class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
    }
}
