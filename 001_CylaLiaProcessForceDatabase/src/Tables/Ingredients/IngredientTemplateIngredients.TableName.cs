namespace CylaLia.ProcessForce.Database.Tables.Ingredients
{
    // The table's name, which the first commit does not give: IngredientTempleteTable (DORBEFEN_OIGT)'s
    // child tables are numbered in the order it lists them (ingredients, nutrients).
    partial class IngredientTemplateIngredients
    {
        protected override string TableName => "DORBEFEN_IGT1";
    }
}
