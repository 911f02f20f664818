namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    using CylaLia.Core;
    using CylaLia.Core.Application;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.Helpers;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Attributes;

    using CylaLia.ProcessForce.API;

    /// <summary>
    /// The attribute ties this handler to the screen key "DORBEFEN_MORRel"; changing the string
    /// detaches it from that screen's context-menu events.
    /// </summary>
    [EnableEvent("DORBEFEN_MORRel")]
    internal class ManufacturingOrderRelationsContextMenuEventHandler : ApplicationContextMenuEvent
    {

        /// <summary>
        /// Empty constructor: the handler adds no behaviour beyond the base context-menu event.
        /// </summary>
        public ManufacturingOrderRelationsContextMenuEventHandler()
        {
        }
    }
}
