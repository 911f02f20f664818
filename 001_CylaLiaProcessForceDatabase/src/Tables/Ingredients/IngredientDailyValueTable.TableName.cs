namespace CylaLia.ProcessForce.Database.Tables.Ingredients
{
    // The table's name, which the first commit does not give: the header of DORBEFEN_IDV1, which
    // the add-on's queries read with U_IdgCode (its one child below).
    partial class IngredientDailyValueTable
    {
        protected override string TableName => "DORBEFEN_OIDV";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table.
        protected override string ObjectCode => "DORBEFEN_IgdDailyValue";
    }
}
