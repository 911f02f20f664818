using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    partial class PickOrderContextMenuInitializer
    {
        // The menu entries that PickOrderContextMenuEventHandler answers (it matches these UIDs; the
        // selector's entry is this prefix, the form UID, "|" and the row).
        private const string OpenPickOrderSelector = "DORBEFEN_PickOrderSelector";
        private const string Create_Delivery_Note_MenuUID = "DORBEFEN_PickListAddDeliveryDocument";
        private const string Create_Production_Goods_Issue_MenuUID = "DORBEFEN_PickListAddGIssueDocumentMOR";

        // The context menu of the screen, built once by the constructor.
        private ContextMenuManager _contextMenuManager;
    }
}
