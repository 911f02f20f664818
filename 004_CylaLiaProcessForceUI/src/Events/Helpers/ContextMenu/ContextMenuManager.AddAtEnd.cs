namespace CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu
{
    public partial class ContextMenuManager
    {
        /// <summary>
        /// Adds the entry after those added so far (the position is the number of entries already
        /// registered), as the initializers that give no position expect.
        /// </summary>
        public void Add(ContextMenuItem contextMenuItem)
        {
            Add(contextMenuItem, _contextMenuItems.Count);
        }
    }
}
