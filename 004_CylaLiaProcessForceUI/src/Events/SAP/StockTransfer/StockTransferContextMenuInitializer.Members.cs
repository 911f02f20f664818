using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.SAP.StockTransfer
{
    internal partial class StockTransferContextMenuInitializer
    {
        // The menu entry that StockTransferContextMenuEventHandler answers (it matches this UID).
        private const string CreateQualityControlTestMenuUID = "DORBEFEN_CreateQualityControlTest";

        // The context menu of the screen, built once by the constructor.
        private ContextMenuManager _contextMenuManager;
    }
}
