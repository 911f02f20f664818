using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    /// <summary>
    /// Empty body: behaviour comes from ApplicationItemEvent, bound to form "DORBEFEN_MORRel".
    /// </summary>
    [EnableEvent("DORBEFEN_MORRel")]
    class ManufacturingOrderRelationsEventHandler : ApplicationItemEvent
    {
    }
}
