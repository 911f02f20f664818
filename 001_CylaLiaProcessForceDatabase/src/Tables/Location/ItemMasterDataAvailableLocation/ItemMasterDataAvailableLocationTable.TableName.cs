namespace CylaLia.ProcessForce.Database.Tables.Location.ItemMasterDataAvailableLocation
{
    // The table's name, which the first commit does not give: the item master data handler reads an
    // item's available locations as the Code of @DORBEFEN_OIUL rows by U_ItemCode
    // (ItemMasterDataDataEventHandler.GetItemAvailableLocationCodes), and the item master data form
    // names that column the item available location code under the "item usable location" (IUL) caption.
    partial class ItemMasterDataAvailableLocationTable
    {
        protected override string TableName => "DORBEFEN_OIUL";
    }
}
