namespace CylaLia.ProcessForce.UI.Events.SAP.ItemMasterData
{
    partial class ItemMasterDataContextMenuInitializer
    {
        // The entries' menu IDs, as the item master data context menu handler answers them.
        private const string ShowItemDetailsMenuId = "DORBEFEN_1_FROM_ITEM_MASTER";
        private const string ShowBillOfMaterialsMenuId = "DORBEFEN_2_FROM_ITEM_MASTER";
        private const string ShowSubstitutes = "DORBEFEN_3_FORM_ITEM_MASTER";
    }
}
