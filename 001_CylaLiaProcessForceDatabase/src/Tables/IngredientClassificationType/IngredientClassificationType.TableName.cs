namespace CylaLia.ProcessForce.Database.Tables.IngredientClassificationType
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OICT
    // (with U_Code) as the ingredients' classification types.
    partial class IngredientClassificationType
    {
        protected override string TableName => "DORBEFEN_OICT";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table.
        protected override string ObjectCode => "DORBEFEN_IgdClassType";
    }
}
