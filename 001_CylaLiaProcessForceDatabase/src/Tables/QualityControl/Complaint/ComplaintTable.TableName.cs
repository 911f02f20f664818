namespace CylaLia.ProcessForce.Database.Tables.QualityControl.Complaint
{
    // The table's name, which the first commit does not give: the complaint header the add-on's
    // queries read with U_ComplaintNo, U_ItemCode, U_BpCode (its child DORBEFEN_CPL4 names its prefix).
    partial class ComplaintTable
    {
        protected override string TableName => "DORBEFEN_OCPL";
        // The object's code, which the first commit does not give either: the one ChangeRemarksFieldsIntoMemo
        // names for this table, the type of the screen that edits it.
        protected override string ObjectCode => "DORBEFEN_Complaint";
    }
}
