using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Database;
using CylaLia.ProcessForce.API.Database.Queries;
using CylaLia.ProcessForce.BLL.Events;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    /// <summary>
    /// Binds this handler to the "DORBEFEN_MORRel" form type, so it only reacts to menu events raised
    /// on that screen.
    /// </summary>
    [EnableEvent("DORBEFEN_MORRel")]
    internal class ManufacturingOrderRelationsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Subscribes to menu click events; the true flag is passed to the base event unchanged.
        /// </summary>
        public ManufacturingOrderRelationsContextMenuEventHandler() : base(CoreUIEvents.EVENT_MENU_CLICK, true)
        {
        }
    }
}
