namespace CylaLia.ProcessForce.Database.Tables.BillOfMaterials
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ABOM3), as the API's co-products of a bill of materials read it.
    partial class BillOfManufacturingCoProductsTable
    {
        private const string ROW_TABLE_BOM_COPRODUCTS_NAME = "DORBEFEN_BOM3";
        private const string ROW_TABLE_BOM_COPRODUCTS_DESCRIPTION = "BOM Co-Products";
        private const string ROW_TABLE_BOM_COPRODUCTS_DEFAULT_CODE = "DORBEFEN_BOM3";
    }
}
