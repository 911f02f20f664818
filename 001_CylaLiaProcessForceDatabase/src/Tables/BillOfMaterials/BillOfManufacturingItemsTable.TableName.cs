namespace CylaLia.ProcessForce.Database.Tables.BillOfMaterials
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ABOM1), as the API's lines of a bill of materials read it.
    partial class BillOfManufacturingItemsTable
    {
        private const string ROW_TABLE_BOM_ITEMS_NAME = "DORBEFEN_BOM1";
        private const string ROW_TABLE_BOM_ITEMS_DESCRIPTION = "BOM Items";
        private const string ROW_TABLE_BOM_ITEMS_DEFAULT_CODE = "DORBEFEN_BOM1";
    }
}
