namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
    // The field lengths, which the first commit does not give: each as its name says.
    // The table's name, which the first commit does not give: as the add-on's item details screen
    // reads its matrices' data sources and link columns, groups (U_GrpCode) in DORBEFEN_IDT5.
    partial class ItemDetailsGroupsTable
    {
        protected override string TableName => "DORBEFEN_IDT5";

        private const int FIELD_LENGTH_01 = 1;
        private const int FIELD_LENGTH_10 = 10;
        private const int FIELD_LENGTH_20 = 20;
    }
}
