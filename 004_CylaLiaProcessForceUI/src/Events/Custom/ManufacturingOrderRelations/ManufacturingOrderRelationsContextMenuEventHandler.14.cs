namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    /// <summary>
    /// Registers this handler for context-menu events on the form identified by "DORBEFEN_MORRel".
    /// </summary>
    [EnableEvent("DORBEFEN_MORRel")]
    internal class ManufacturingOrderRelationsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Adds no behaviour; all handling comes from ApplicationContextMenuEvent.
        /// </summary>
        public ManufacturingOrderRelationsContextMenuEventHandler()
        {
        }
    }

}
