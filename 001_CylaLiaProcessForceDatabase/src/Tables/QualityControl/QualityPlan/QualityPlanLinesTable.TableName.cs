namespace CylaLia.ProcessForce.Database.Tables.QualityControl.QualityPlan
{
    // The table's name, which the first commit does not give: the one child of the quality plans
    // (DORBEFEN_OQPL), numbered as every header's children here are (the first is the header's name and 1).
    partial class QualityPlanLinesTable
    {
        protected override string TableName => "DORBEFEN_QPL1";
    }
}
