namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
    // The table's name, which the first commit does not give: as the add-on's item details screen
    // reads its matrices' data sources and link columns, phrases (U_PhCode) in DORBEFEN_IDT6.
    partial class ItemDetailsPhrasesTable
    {
        protected override string TableName => "DORBEFEN_IDT6";
    }
}
