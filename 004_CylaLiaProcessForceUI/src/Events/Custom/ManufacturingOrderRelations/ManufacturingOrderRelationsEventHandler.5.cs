using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    /// <summary>
    /// Empty body: all event behavior comes from ApplicationItemEvent for table DORBEFEN_MORRel.
    /// </summary>
    [EnableEvent("DORBEFEN_MORRel")]
    internal class ManufacturingOrderRelationsEventHandler : ApplicationItemEvent
    {
    }
}
