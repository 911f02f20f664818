/*
 * Gives the item property context menu initializer its context menu manager field.
 */
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    partial class ItemPropertyContextMenuInitializer
    {
        private ContextMenuManager _contextMenuManager;
    }
}
