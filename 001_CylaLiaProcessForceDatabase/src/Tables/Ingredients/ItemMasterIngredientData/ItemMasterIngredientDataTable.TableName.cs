namespace CylaLia.ProcessForce.Database.Tables.Ingredients.ItemMasterIngredientData
{
    // The table's name, which the first commit does not give: the API's object of the same fields
    // reads it (DORBEFEN_OIID, code DORBEFEN_ItmIgdData).
    partial class ItemMasterIngredientDataTable
    {
        protected override string TableName => "DORBEFEN_OIID";

        protected override string ObjectCode => "DORBEFEN_ItmIgdData";
    }
}
