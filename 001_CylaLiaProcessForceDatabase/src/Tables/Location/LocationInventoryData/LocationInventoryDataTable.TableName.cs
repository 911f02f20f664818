namespace CylaLia.ProcessForce.Database.Tables.Location.LocationInventoryData
{
    // The table's name, which the first commit does not give: the item master data handler reads an
    // item's locations as the Code of @DORBEFEN_OITL rows by U_ItemCode
    // (ItemMasterDataDataEventHandler.GetItemLocationCodes, which nothing calls yet), next to its available locations
    // (@DORBEFEN_OIUL, ItemMasterDataAvailableLocationTable); of the location tables with an item code
    // this one holds many rows per item (its stock per location), the location queue one header per item.
    partial class LocationInventoryDataTable
    {
        protected override string TableName => "DORBEFEN_OITL";
    }
}
