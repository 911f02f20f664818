/*
 * Gives the item details context menu initializer its context menu manager field.
 */
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    internal partial class ItemDetailsContextMenuInitializer
    {
        private ContextMenuManager _contextMenuManager;
    }
}
