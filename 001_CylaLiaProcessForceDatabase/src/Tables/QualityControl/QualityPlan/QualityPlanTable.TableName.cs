namespace CylaLia.ProcessForce.Database.Tables.QualityControl.QualityPlan
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OQPL
    // with U_QualityPlanCode, the quality plans this class holds.
    partial class QualityPlanTable
    {
        protected override string TableName => "DORBEFEN_OQPL";
    }
}
