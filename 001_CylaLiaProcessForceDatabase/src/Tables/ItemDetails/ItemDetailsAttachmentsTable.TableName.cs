namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AIDT2: the archive is "A" before the name).
    partial class ItemDetailsAttachmentsTable
    {
        private const string ROW_TABLE_ATTACHMENTS_NAME = "DORBEFEN_IDT2";
        private const string ROW_TABLE_ATTACHMENTS_DESCRIPTION = "Item Details Attachments";
        private const string ROW_TABLE_ATTACHMENT_DEFAULT_CODE = "DORBEFEN_IDT2";
    }
}
