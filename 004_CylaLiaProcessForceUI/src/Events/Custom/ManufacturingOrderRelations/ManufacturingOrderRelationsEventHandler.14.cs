using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    /// <summary>
    /// The attribute alone ties this empty handler to the DORBEFEN_MORRel form's events.
    /// </summary>
    [EnableEvent("DORBEFEN_MORRel")]
    internal class ManufacturingOrderRelationsEventHandler : ApplicationItemEvent
    {
    }
}
