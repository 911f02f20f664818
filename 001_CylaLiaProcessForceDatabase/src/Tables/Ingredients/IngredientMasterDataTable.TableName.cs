namespace CylaLia.ProcessForce.Database.Tables.Ingredients
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OIMD
    // with this class's fields (U_IgdCode, U_Category).
    partial class IngredientMasterDataTable
    {
        protected override string TableName => "DORBEFEN_OIMD";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table.
        protected override string ObjectCode => "DORBEFEN_IngredientMD";
    }
}
