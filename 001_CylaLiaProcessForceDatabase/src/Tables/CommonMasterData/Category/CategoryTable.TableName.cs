namespace CylaLia.ProcessForce.Database.Tables.CommonMasterData.Category
{
    // The table's name, which the first commit does not give: the API's object of the same
    // fields reads it (DORBEFEN_OCTG); its code as the API reads it.
    partial class CategoryTable
    {
        protected override string TableName => "DORBEFEN_OCTG";

        protected override string ObjectCode => "DORBEFEN_Category";
    }
}
