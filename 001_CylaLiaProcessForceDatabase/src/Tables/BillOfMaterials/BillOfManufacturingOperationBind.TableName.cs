namespace CylaLia.ProcessForce.Database.Tables.BillOfMaterials
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ABOM6: the archive is "A" before the name).
    partial class BillOfManufacturingOperationBind
    {
        private const string ROW_TABLE_BOM_OPERATIONBIND_NAME = "DORBEFEN_BOM6";
        private const string ROW_TABLE_BOM_OPERATIONBIND_DESCRIPTION = "BOM Operation Bind";
        private const string ROW_TABLE_BOM_OPERATIONBIND_DEFAULT_CODE = "DORBEFEN_BOM6";
    }
}
