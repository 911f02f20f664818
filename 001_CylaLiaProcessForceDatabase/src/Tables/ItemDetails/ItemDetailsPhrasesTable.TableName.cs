namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
    // The table's name, which the first commit does not give: the item details' child tables are
    // numbered in the order ItemDetailsTable lists them (DORBEFEN_IDT1 revisions, IDT2 attachments and
    // IDT13 inventory, as their archive tables say, IDT12 origins, as the add-on reads it).
    partial class ItemDetailsPhrasesTable
    {
        protected override string TableName => "DORBEFEN_IDT5";
    }
}
