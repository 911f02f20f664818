namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
    // The table's name, which the first commit does not give: as the add-on's item details screen
    // reads its matrices' data sources and link columns, texts (U_TxtCode) in DORBEFEN_IDT7.
    partial class ItemDetailsTextTable
    {
        protected override string TableName => "DORBEFEN_IDT7";
    }
}
