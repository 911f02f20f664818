namespace CylaLia.ProcessForce.Database.Tables.IngredientClassification
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OICS
    // with this class's fields (two of them).
    partial class IngredientClassification
    {
        protected override string TableName => "DORBEFEN_OICS";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table.
        protected override string ObjectCode => "DORBEFEN_IgdClass";
    }
}
