using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    /// <summary>
    /// Enables this handler only for the "DORBEFEN_MORRel" business object; it adds nothing beyond the
    /// base context-menu handling.
    /// </summary>
    [EnableEvent("DORBEFEN_MORRel")]
    class ManufacturingOrderRelationsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public ManufacturingOrderRelationsContextMenuEventHandler()
        {
        }
    }
}
