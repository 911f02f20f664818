using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    internal partial class ManufacturingOrderOperationBindContextMenuInitializer
    {
        /// <summary>The screen's right-click entries, set up by the constructor.</summary>
        private ContextMenuManager _contextMenuManager;
    }
}
