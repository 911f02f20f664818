using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    partial class InventoryOpeningBalanceContextMenuInitializer
    {
        // The context menu of the screen, built once by the constructor.
        private ContextMenuManager _contextMenuManager;
    }
}
