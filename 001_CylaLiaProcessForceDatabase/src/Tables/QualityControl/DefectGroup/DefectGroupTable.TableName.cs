namespace CylaLia.ProcessForce.Database.Tables.QualityControl.DefectGroup
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_ODEG
    // with U_DefGrpCode, this class's defect group code.
    partial class DefectGroupTable
    {
        protected override string TableName => "DORBEFEN_ODEG";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table, the type of the screen that edits it.
        protected override string ObjectCode => "DORBEFEN_DefectGrp";
    }
}
