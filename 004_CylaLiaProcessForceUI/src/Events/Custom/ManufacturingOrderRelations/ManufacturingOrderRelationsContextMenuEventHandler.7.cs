using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    /// <summary>
    /// The attribute binds this handler to the "DORBEFEN_MORRel" object type; it adds no behaviour.
    /// </summary>
    [EnableEvent("DORBEFEN_MORRel")]
    class ManufacturingOrderRelationsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public ManufacturingOrderRelationsContextMenuEventHandler()
        {
        }
    }
}
