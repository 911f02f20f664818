namespace CylaLia.ProcessForce.UI.Events.SAP.ItemMasterData
{
    partial class ItemMasterDataDataEventHandler
    {
        /// <summary>
        /// Whether an item's changed description goes on to its bills of materials; the message box
        /// handler clears it when the user cancels the client's question about it. It stands here only while
        /// ItemMasterDataDataEventHandler.cs, which declares it and reads it, is not compiling yet: nothing
        /// built reads it, and this piece goes when that file comes in (its field then public, as .2 has it).
        /// </summary>
        public static bool CanUpdateBillOfMaterialDescription = true;
    }
}
