using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    partial class PickReceiptContextMenuInitializer
    {
        // The menu entries that the pick receipt's context menu event handler answers (it matches these
        // UIDs; the selector's entry is this prefix, the form UID, "|" and the row; the QC entries add
        // "|", the form UID, "|" and the row).
        private const string OpenPickReceiptSelector = "DORBEFEN_PickReceiptSelector";
        private const string PickedItemsAddSubstituteID = "PickedItemsAddSubstituteID";
        private const string Create_Production_Goods_Receipt_MenuUID = "DORBEFEN_PickListAddGReceiptDocumentMOR";
        private const string CreateQualityControlTestMenuUID = "DORBEFEN_CreateQualityControlTest";
        private const string OpenExsitingQualityControlTestMenuUID = "DORBEFEN_OpenExsitingQualityControlTest";
        private const string ReceiptShortageMenuUID = "DORBEFEN_ReceiptShortage";

        // The context menu of the screen, built once by the constructor.
        private ContextMenuManager _contextMenuManager;
    }
}
