namespace CylaLia.ProcessForce.Database.Tables.Ingredients
{
    // The table's name, which the first commit does not give: the add-on's queries read
    // DORBEFEN_IDV1 with U_IdgCode, the ingredient of a daily value.
    partial class IngredientDailyValueIngredients
    {
        protected override string TableName => "DORBEFEN_IDV1";
    }
}
