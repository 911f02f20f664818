/*
 * Declares a context-menu event handler, registered through EnableEvent under key
 * "DORBEFEN_MORRel", that adds nothing to ApplicationContextMenuEvent's inherited behaviour.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    [EnableEvent("DORBEFEN_MORRel")]
    class ManufacturingOrderRelationsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Empty body, so the only setup is the implicit base constructor call.
        /// </summary>
        public ManufacturingOrderRelationsContextMenuEventHandler()
        {
        }
    }
}
