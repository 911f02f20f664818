namespace CylaLia.ProcessForce.Database.Tables.QualityControl.SamplingTable
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OSTB
    // with U_SamplingTable, the sampling tables this class holds.
    partial class SamplingTable
    {
        protected override string TableName => "DORBEFEN_OSTB";
        // The object's code, which the first commit does not give either: the type of the screen that edits it,
        // under which the add-on's API opens it (as most objects that ChangeRemarksFieldsIntoMemo names are called).
        protected override string ObjectCode => "DORBEFEN_SamplingTbl";
    }
}
