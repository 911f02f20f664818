namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
    // The field lengths, which the first commit does not give: each as its name says.
    // The table's name, which the first commit does not give: the item details' child tables are
    // numbered in the order ItemDetailsTable lists them (DORBEFEN_IDT1 revisions, IDT2 attachments and
    // IDT13 inventory, as their archive tables say, IDT12 origins, as the add-on reads it).
    partial class ItemDetailsClassifications
    {
        protected override string TableName => "DORBEFEN_IDT3";

        private const int FIELD_LENGTH_01 = 1;
        private const int FIELD_LENGTH_10 = 10;
        private const int FIELD_LENGTH_20 = 20;
    }
}
