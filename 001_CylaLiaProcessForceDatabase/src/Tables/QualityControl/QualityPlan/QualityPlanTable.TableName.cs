namespace CylaLia.ProcessForce.Database.Tables.QualityControl.QualityPlan
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OQPL
    // with U_QualityPlanCode, the quality plans this class holds.
    partial class QualityPlanTable
    {
        protected override string TableName => "DORBEFEN_OQPL";
        // The object's code, which the first commit does not give either: the type of the screen that edits it,
        // under which the add-on's API opens it (as most objects that ChangeRemarksFieldsIntoMemo names are called).
        protected override string ObjectCode => "DORBEFEN_QualityPlan";
    }
}
