namespace CylaLia.ProcessForce.Database.Tables.QualityControl.InspectorGroup
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_OING
    // with U_InsGrpCode, this class's inspector group code.
    partial class InspectorGroupTable
    {
        protected override string TableName => "DORBEFEN_OING";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table, the type of the screen that edits it.
        protected override string ObjectCode => "DORBEFEN_InspectorGrp";
    }
}
