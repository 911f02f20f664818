namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrder
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AMOR3: the archive is "A" before the name).
    partial class ManufacturingOrderItemsTable
    {
        private const string ROW_TABLE_MOR_ITEMS_NAME = "DORBEFEN_MOR3";
        private const string ROW_TABLE_MOR_ITEMS_DESCRIPTION = "MOR Items";
        private const string ROW_TABLE_MOR_ITEMS_DEFAULT_CODE = "DORBEFEN_MOR3";
    }
}
