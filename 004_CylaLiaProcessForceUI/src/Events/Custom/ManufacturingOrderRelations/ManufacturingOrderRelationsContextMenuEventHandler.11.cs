using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using Newtonsoft.Json;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_MORRel"; context-menu events elsewhere never
    /// reach it.
    /// </summary>
    [EnableEvent("DORBEFEN_MORRel")]
    internal class ManufacturingOrderRelationsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Empty constructor; no menu actions are added here.
        /// </summary>
        public ManufacturingOrderRelationsContextMenuEventHandler()
        {

        }
    }
}
