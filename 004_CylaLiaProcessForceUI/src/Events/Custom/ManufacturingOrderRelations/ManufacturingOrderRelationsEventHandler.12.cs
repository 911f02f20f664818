namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.Database;
    using CylaLia.ProcessForce.Models;
    using CylaLia.ProcessForce.Scheduling;
    using CylaLia.ProcessForce.UI.Events.Menus;
    using SAPbouiCOM;

    /// <summary>
    /// Subscribes this handler to events of the "DORBEFEN_MORRel" form; the empty body inherits all
    /// handling from ApplicationItemEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_MORRel")]
    class ManufacturingOrderRelationsEventHandler : ApplicationItemEvent
    {
    }
}
