namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    partial class GoodsReceiptContextMenuInitializer
    {
        // The menu entries that GoodsReceiptContextMenuEventHandler answers (it matches these UIDs).
        private const string CreateQualityControlTestMenuUID = "DORBEFEN_CreateQualityControlTest";
        private const string OpenExsitingQualityControlTestMenuUID = "DORBEFEN_OpenExsitingQualityControlTest";

        // The positions of the screen's own context menu entries.
        private static class ContextMenuGroups
        {
            public const int AddNew = 0;
        }
    }
}
