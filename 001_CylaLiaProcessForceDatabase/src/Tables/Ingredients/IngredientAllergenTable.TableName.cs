namespace CylaLia.ProcessForce.Database.Tables.Ingredients
{
    // The table's name, which the first commit does not give: IngredientMasterDataTable's child tables
    // (DORBEFEN_OIMD) are numbered in the order it lists them, as the children of the other headers here are.
    partial class IngredientAllergenTable
    {
        protected override string TableName => "DORBEFEN_IMD1";
    }
}
