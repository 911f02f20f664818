namespace CylaLia.ProcessForce.Database.Tables.Costing.CostsComparison
{
    // The table's name, which the first commit does not give: the API's object of the same fields
    // reads it (DORBEFEN_OCMP, code DORBEFEN_CostsComp).
    partial class CostsComparisonTable
    {
        protected override string TableName => "DORBEFEN_OCMP";

        protected override string ObjectCode => "DORBEFEN_CostsComp";
    }
}
