namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceiptPo
{
    partial class GoodsReceiptPoEventHandler
    {
        // The "from inventory transfer" button the form's XML update adds, and the choose-from-list
        // of inventory transfers (object type 67) it opens (as on the goods return).
        private const string InvTransferBtnUID = "DORBEFEN_ItBtn";
        private const string InvTransferChooseFromListUID = "DORBEFEN_ItCFL";
    }
}
