namespace CylaLia.ProcessForce.Database.Tables.AdditionalBatchDetails
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AABT6: the archive is "A" before the name).
    partial class AdditionalBatchDetailsAttachmentsTable
    {
        private const string ROW_TABLE_BOM_ATTACHMENTS_NAME = "DORBEFEN_ABT6";
        private const string ROW_TABLE_BOM_ATTACHMENTS_DESCRIPTION = "Batch Details Attachments";
        private const string ROW_TABLE_BOM_ATTACHMENTS_DEFAULT_CODE = "DORBEFEN_ABT6";
    }
}
