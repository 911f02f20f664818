namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
    // The table's name, which the first commit does not give: read from the archive table this
    // class names (DORBEFEN_AIDT13: the archive is "A" before the name); the field length by its name.
    partial class ItemDetailsInventoryTable
    {
        private const string ROW_TABLE_REVISIONS_NAME = "DORBEFEN_IDT13";
        private const string ROW_TABLE_REVISION_DESCRIPTION = "Item Details Inventory";
        private const string ROW_TABLE_REVISION_DEFAULT_CODE = "DORBEFEN_IDT13";
        private const int FIELD_LENGTH_200 = 200;
    }
}
