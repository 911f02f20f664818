namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
    // The table's name, which the first commit does not give: the item details' child tables are
    // numbered in the order ItemDetailsTable lists them (DORBEFEN_IDT1 revisions, IDT2 attachments and
    // IDT13 inventory, as their archive tables say); the twelfth is read with U_CountryCode by the add-on.
    partial class ItemDetailsOriginsTable
    {
        private const string ROW_TABLE_ATTACHMENTS_NAME = "DORBEFEN_IDT12";
        private const string ROW_TABLE_ATTACHMENTS_DESCRIPTION = "Item Details Origins";
        private const string ROW_TABLE_ATTACHMENT_DEFAULT_CODE = "DORBEFEN_IDT12";
    }
}
