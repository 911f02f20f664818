using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Utils;
using CylaLia.ProcessForce.Application;
using CylaLia.ProcessForce.API.Catalogs;
using CylaLia.ProcessForce.UI.Forms.ScheduleX;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    /// <summary>
    /// Binds this handler to the "DORBEFEN_MORRel" screen; all event handling is inherited from
    /// ApplicationItemEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_MORRel")]
    internal class ManufacturingOrderRelationsEventHandler : ApplicationItemEvent
    {
    }
}
