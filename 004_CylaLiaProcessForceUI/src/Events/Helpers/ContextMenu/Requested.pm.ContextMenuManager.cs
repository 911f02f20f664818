namespace CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu
{
    // Requested by the plant maintenance screens: their context menu initializers register entries
    // without a position; each such entry takes the next position, after those registered before it.
    public partial class ContextMenuManager
    {
        public void Add(ContextMenuItem contextMenuItem)
        {
            Add(contextMenuItem, _contextMenuItems.Count);
        }
    }
}
