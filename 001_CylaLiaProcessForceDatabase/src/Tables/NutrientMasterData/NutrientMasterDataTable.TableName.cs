namespace CylaLia.ProcessForce.Database.Tables.NutrientMasterData
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_ONUT
    // with this class's fields (two of them).
    partial class NutrientMasterDataTable
    {
        protected override string TableName => "DORBEFEN_ONUT";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table.
        protected override string ObjectCode => "DORBEFEN_Nutrient";
    }
}
