namespace CylaLia.ProcessForce.Database.Tables.Ingredients
{
    // The table's name, which the first commit does not give: ChangeRemarksFieldsIntoMemo names its
    // Remarks field in DORBEFEN_OIGT under the UDO DORBEFEN_IgdTemplate.
    partial class IngredientTempleteTable
    {
        protected override string TableName => "DORBEFEN_OIGT";

        protected override string ObjectCode => "DORBEFEN_IgdTemplate";
    }
}
