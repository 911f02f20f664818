namespace CylaLia.ProcessForce.Database.Tables.QualityControl.ReasonGroup
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_ORSG
    // with U_RsnGrpCode, this class's reason group code.
    partial class ReasonGroupTable
    {
        protected override string TableName => "DORBEFEN_ORSG";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table, the type of the screen that edits it.
        protected override string ObjectCode => "DORBEFEN_ReasonGrp";
    }
}
