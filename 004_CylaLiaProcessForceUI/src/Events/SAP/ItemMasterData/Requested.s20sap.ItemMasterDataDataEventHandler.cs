namespace CylaLia.ProcessForce.UI.Events.SAP.ItemMasterData
{
    partial class ItemMasterDataDataEventHandler
    {
        /// <summary>
        /// Whether an item's changed description goes on to its bills of materials; the message box
        /// handler clears it when the user cancels the client's question about it.
        /// </summary>
        public static bool CanUpdateBillOfMaterialDescription = true;
    }
}
