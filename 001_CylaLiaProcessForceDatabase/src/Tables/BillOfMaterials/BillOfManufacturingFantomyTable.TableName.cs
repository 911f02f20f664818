namespace CylaLia.ProcessForce.Database.Tables.BillOfMaterials
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ABOM5: the archive is "A" before the name).
    partial class BillOfManufacturingFantomyTable
    {
        private const string ROW_TABLE_BOM_FANTOMY_NAME = "DORBEFEN_BOM5";
        private const string ROW_TABLE_BOM_FANTOMY_DESCRIPTION = "BOM Phantoms";
        private const string ROW_TABLE_BOM_FANTOMY_DEFAULT_CODE = "DORBEFEN_BOM5";
    }
}
