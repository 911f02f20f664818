/*
 * Declares the UIDs of this screen's context menu entries: the two quality control test entries
 * repeat the goods receipt initializer's exact text, while the vehicle inspection entry is unique
 * to this screen.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceiptPo
{
    partial class GoodsReceiptPoContextMenuInitializer
    {
        // The menu entries that GoodsReceiptPoContextMenuEventHandler answers (it matches these UIDs).
        private const string CreateQualityControlTestMenuUID = "DORBEFEN_CreateQualityControlTest";
        private const string OpenExsitingQualityControlTestMenuUID = "DORBEFEN_OpenExsitingQualityControlTest";
        private const string CreateVehicleInspectionMenuUID = "DORBEFEN_GoodsReceiptPo_CreateVehicleInspectionMenu";
    }
}
