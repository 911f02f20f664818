namespace CylaLia.ProcessForce.Database.Tables.BulkChangeScenario
{
    // The table's name, which the first commit does not give: the header of the children it lists,
    // which the first commit names DORBEFEN_BCS1 to BCS5 and BCS11 to BCS15 (a header DORBEFEN_OXXX
    // has the children DORBEFEN_XXX1, ..., as everywhere else here).
    partial class BulkChangeScenarioTable
    {
        protected override string TableName => "DORBEFEN_OBCS";
    }
}
