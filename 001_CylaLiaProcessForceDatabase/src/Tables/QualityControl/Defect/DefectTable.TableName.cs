namespace CylaLia.ProcessForce.Database.Tables.QualityControl.Defect
{
    // The table's name, which the first commit does not give: the add-on's queries read DORBEFEN_ODEF
    // with U_DefCode, this class's defect code.
    partial class DefectTable
    {
        protected override string TableName => "DORBEFEN_ODEF";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table, the type of the screen that edits it.
        protected override string ObjectCode => "DORBEFEN_Defect";
    }
}
