namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryDocument
{
    partial class InventoryDocumentContextMenuInitializer
    {
        // The UIDs of the two entries that the initializer adds to the client's menu 1280 (receipt
        // from production and issue for production adjustments) and removes again.
        internal const string InventoryGenEntryAdjustment = "DORBEFEN_InvGenEntryAdj";
        internal const string InventoryGexExitAdjustment = "DORBEFEN_InvGenExitAdj";
    }
}
