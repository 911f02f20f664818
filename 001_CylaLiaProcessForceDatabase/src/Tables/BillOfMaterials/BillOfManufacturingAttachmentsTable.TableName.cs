namespace CylaLia.ProcessForce.Database.Tables.BillOfMaterials
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_ABOM7: the archive is "A" before the name).
    partial class BillOfManufacturingAttachmentsTable
    {
        private const string ROW_TABLE_BOM_ATTACHMENTS_NAME = "DORBEFEN_BOM7";
        private const string ROW_TABLE_BOM_ATTACHMENTS_DESCRIPTION = "BOM Attachments";
        private const string ROW_TABLE_BOM_ATTACHMENTS_DEFAULT_CODE = "DORBEFEN_BOM7";
    }
}
