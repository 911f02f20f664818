namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AIDT1), as the add-on's queries of item revisions read it.
    partial class ItemDetailsRevisionsTable
    {
        private const string ROW_TABLE_REVISIONS_NAME = "DORBEFEN_IDT1";
        private const string ROW_TABLE_REVISION_DESCRIPTION = "Item Details Revisions";
        private const string ROW_TABLE_REVISION_DEFAULT_CODE = "DORBEFEN_IDT1";
    }
}
